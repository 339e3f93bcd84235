/*
 * Slides a plate in from the left or right screen edge and lays sprites across it in evenly spaced
 * slots. Start computes the shown and hidden x positions from the width of the plate's sprite.
 * showPlate clears the old contents and bounces the plate in, and hidePlate slides it out and
 * clears it afterwards. setSpriteInPlate fills slots 1 to capacy in order, optionally dropping
 * each sprite in while it spins, and calls the caller's callback once the sprite is placed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class Plate : MonoBehaviour {

	public Transform emptySprite;
	public Transform spritesLayer;
    public PlateType plateType = PlateType.Left;

    [Header("Call Functions")]
    [SerializeField]
    protected UnityEngine.Events.UnityEvent m_OnShow = new UnityEvent();
    [SerializeField]
    protected UnityEngine.Events.UnityEvent m_OnHide = new UnityEvent();


    private int m_capacy = 1;
    private int placeIndex = 1;
    private bool m_isShowing = false;
    private bool m_isShowEnd = false;

	private bool m_showSetSpriteEffect = false;
	private float plateWidth;
	private float desinationX;
	private float hideX;

    public UnityEvent OnShowPlate { get { return m_OnShow; } }
    public UnityEvent OnHidePlate { get { return m_OnHide; } }

	private float m_rotateZ = 30;
	private bool m_startRotate = false;

	private Transform m_currentSprite;

    public enum PlateType
    {
        Left = 0,
        Right
    }

    public event Action OnShowEnd;

    public int capacy
    {
    	set
        {
            m_capacy = value;
        }

    }

    public bool isShowing
    {
        get { return m_isShowing; }
    }

    public bool isShowEnd
    {
        get { return m_isShowEnd; }
    }

    public bool showSetSpriteEffect
    {
		set{ m_showSetSpriteEffect = value; }
    }

	event Action OnSetSpriteEnd;

	// Use this for initialization
	void Start () {
	
		SpriteRenderer bgSprite = this.gameObject.GetComponent<SpriteRenderer>();
		plateWidth = bgSprite.bounds.size.x;

		if (plateType == PlateType.Left) {
			// At the shown x the whole plate sits 0.5 units inside the screen edge; at the hidden
			// x its inner edge sits on the screen edge.
			desinationX = Native2dScreenUtil.GetScreenBottomLeft().x + plateWidth / 2 + 0.5f;
			hideX = Native2dScreenUtil.GetScreenBottomLeft().x - plateWidth / 2;
		} 
        else
        {
			desinationX = Native2dScreenUtil.GetScreenBottomRight().x - plateWidth / 2 - 0.5f;
			hideX = Native2dScreenUtil.GetScreenBottomRight().x + plateWidth / 2;
		}

    }

	void Update(){

		if (m_startRotate) {
			roatateAlways ();
		}

	}

	private void roatateAlways(){

		if (m_currentSprite == null) {		
			return;
		}

		// Spins the dropping sprite 30 degrees each frame until its drop tween ends.
		m_currentSprite.Rotate (new Vector3 (0, 0, m_rotateZ));

	}

	public void showPlate(){

        if (m_isShowing)
        {
            return;
        }

        m_isShowing = true;
        m_isShowEnd = false;

		//clear childs sprites
		removePlateContents ();

		//move
		transform.DOKill (false);

		float bounceDistance = 0.4f;

		Sequence mSequence = DOTween.Sequence();
		
		mSequence.Append(transform.DOMoveX (desinationX, 0.5f).SetEase (Ease.OutBack));
		// After the eased move, the plate overshoots 0.4 units toward +x and settles back,
		// whichever side the plate is on.
		mSequence.Append(transform.DOMoveX (desinationX + bounceDistance, 0.2f));
		mSequence.Append(transform.DOMoveX (desinationX, 0.1f));

		mSequence.Play().OnComplete (delegate {

            if (OnShowEnd != null)
            {
                OnShowEnd();
            }

            m_isShowEnd = true;
		});


        // m_OnShow fires when the slide starts; isShowEnd turns true only after OnShowEnd runs at
        // the end of the slide.
        m_OnShow.Invoke();
	}

	public void hidePlate(){

        if (!m_isShowing)
        {
            return;
        }

        m_isShowing = false;
        

        transform.DOMoveX (hideX, 1f).OnComplete(()=>{
			
			//clear childs sprites
            removePlateContents();
		});

        m_OnHide.Invoke();
	}

	private void removePlateContents(){
		
		// DestroyImmediate lowers childCount right away; with a deferred Destroy the count would
		// not drop and the loop would not end.
		while(spritesLayer.childCount > 0){
			DestroyImmediate(spritesLayer.GetChild(0).gameObject);
		}

        placeIndex = 1;

	}

	public void setSpriteInPlate(Sprite placeSprite, Action setEnd){

		if (placeIndex <= m_capacy) {

			// Only one pending callback is kept, so a new call replaces the previous one.
			OnSetSpriteEnd = setEnd;

			// Slots are spaced from the shown x, not from the plate's current x. For example,
			// width 3 and capacity 2 give a spacing of 1, so slot 1 sits at desinationX - 0.5 and
			// slot 2 at desinationX + 0.5.
			float intervalDistance = plateWidth / (m_capacy + 1);

			float placeX = desinationX - plateWidth / 2 + intervalDistance * placeIndex;
			Vector3 newPosition = new Vector3 (placeX, emptySprite.position.y, emptySprite.position.z);

			GameObject emptySpriteObject = Instantiate(emptySprite.gameObject,newPosition,emptySprite.rotation);
			SpriteRenderer emptySpriteRenderer = emptySpriteObject.GetComponent<SpriteRenderer> ();
			if (emptySpriteRenderer == null) 
				return;
			emptySpriteRenderer.sprite = placeSprite;
			emptySpriteObject.transform.SetParent(spritesLayer);

			if(m_showSetSpriteEffect){

                m_currentSprite = emptySpriteObject.transform;
				m_startRotate = true;
				emptySpriteObject.transform.position = new Vector3(newPosition.x,newPosition.y + 1.5f,newPosition.z);
				emptySpriteObject.transform.DOMove(newPosition, 0.5f).OnComplete(()=>{
					m_startRotate = false;
					m_currentSprite.localEulerAngles = Vector3.zero;
                    m_currentSprite = null;

					if(OnSetSpriteEnd != null){
						OnSetSpriteEnd();
					}
				});

			}else{
				if(OnSetSpriteEnd != null){
					OnSetSpriteEnd();
				}
			}

			placeIndex ++;
		} else {
			// Past capacity nothing is placed and setEnd is not called.
			Debug.Log("more than plate capacy--->");
		}

	}
}
