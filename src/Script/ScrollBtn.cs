/*
 * While the pointer is held down on this UI element, moves the assigned transform by _speed units
 * per second.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollBtn : MonoBehaviour,IPointerDownHandler,IPointerUpHandler {

    [SerializeField]
    Transform _scrollView;

    public Vector2 _speed;

    bool _isPressed = false;
    public void SetScrollView(Transform scrollView)
    {
        _scrollView = scrollView;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _isPressed = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _isPressed = false;
    }


    void Update(){
        if(_scrollView!=null && _isPressed){
            // Scaling by deltaTime keeps the speed per second at any frame rate. Z is never
            // changed.
            _scrollView.transform.position += new Vector3(_speed.x,_speed.y)*Time.deltaTime;
        }
    }
}
