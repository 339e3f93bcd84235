/*
 * An empty MonoBehaviour; its Start and Update do nothing.
 */
using UnityEngine;

public class SceneObjectManager : MonoBehaviour {
    void Start() {
        
    }

    void Update() {

    }
}
