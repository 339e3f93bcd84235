/*
 * After a one second wait, the cloud is placed again and again just past the right screen edge, at
 * a random height 0 to 3 units above mid-screen. It is tweened past the left edge in 10 seconds,
 * and each pass restarts 13 seconds after the last.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MapCloud : MonoBehaviour
{
    float m_startPosX;
    float m_endPosX;

    IEnumerator Start()
    {
        m_startPosX = Native2dScreenUtil.GetScreenTopRight().x + 1;
        m_endPosX = Native2dScreenUtil.GetScreenTopLeft().x - 1.2f;
        yield return new WaitForSeconds(1);
        while (true)
        {
            float posY = Native2dScreenUtil.GetScreenMiddleRight().y + Random.Range(0f, 3f);
            transform.position = new Vector3(m_startPosX, posY, transform.position.z);
            transform.DOMoveX(m_endPosX, 10f);

            yield return new WaitForSeconds(13f);
        }
    }
}
