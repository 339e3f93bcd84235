/*
 * Asset data: a list of 2D check points and a grid size.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 涂抹检查点数据
/// </summary>
public class ScribbleCheckData : ScriptableObject
{
    public List<Vector2> checkPoints = new List<Vector2>();
    public Vector2 gridSize;
}
