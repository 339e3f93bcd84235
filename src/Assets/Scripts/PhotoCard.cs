/*
 * Creates a card under the "/Canvas" object, moves it from a start position to a target position,
 * then raises OnShowEnd and destroys it when the move ends.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PhotoCard : MonoBehaviour
{
    int m_cardIndex;

    public event Action OnShowEnd;
    public static PhotoCard createCard()
    {
        GameObject cardGo = GameObject.Instantiate(Resources.Load<GameObject>("photoCard"));
        cardGo.transform.SetParent(GameObject.Find("/Canvas").transform, false);
        return cardGo.transform.GetComponent<PhotoCard>();
    }

	void Start ()
    {
        // Index 0 keeps the prefab's sprite. Otherwise Start, which runs before the first frame
        // update, uses the index from a showCard call made after createCard; for example, 2 loads
        // photoCard2.
        if (m_cardIndex != 0)
        {
            string spriteName = "photoCard" + m_cardIndex;
            Image photoImage = transform.GetComponent<Image>();
            photoImage.sprite = SpriteLoader.LoadSprite(spriteName);
            photoImage.SetNativeSize();
        }
    }

    public void showCard(int cardIndex,Vector3 startPos,Vector3 toPos,float time)
    {
        m_cardIndex = cardIndex;
        transform.position = startPos;
        transform.DOMove(toPos, time).OnComplete(delegate()
        {
            if (OnShowEnd != null)
            {
                OnShowEnd();
            }
            Destroy(gameObject);
        });
    }
}
