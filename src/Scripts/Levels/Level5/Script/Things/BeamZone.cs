/*
 * Shows a pair of beam and light sprites with a ground shadow. Start clears all five sprites and
 * sets the lights and shadow pulsing. SetBeam loads the beam, light and shadow sprites for an
 * index, copying each loaded left sprite onto the right renderer.
 */
using UnityEngine;
using System;
using DG.Tweening;

/// <summary>
/// Beam zone.
/// </summary>
public class BeamZone : BaseLoad
{
    public SpriteRenderer leftBeam;
    public SpriteRenderer rightBeam;
    public SpriteRenderer leftLight;
    public SpriteRenderer rightLight;
    public SpriteRenderer shadow;

    const string Path = "Level5/Scenery/Beam/";

    // Use this for initialization
    void Start()
    {

        leftBeam.sprite = null;
        rightBeam.sprite = null;
        leftLight.sprite = null;
        rightLight.sprite = null;
        shadow.sprite = null;

		// A loop count of -1 repeats forever. Each 2 s leg fades between the starting alpha and
		// 0.2 and back.
		leftLight.DOFade(0.2f, 2f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        rightLight.DOFade(0.2f, 2f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        shadow.DOFade(0.2f, 2f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);

    }

    public void SetBeam(int index, Action<UnityEngine.Texture2D> callback = null)
    {
        // The right beam shares the left beam's sprite once it loads. The optional callback then
        // receives the loaded texture.
        StartCoroutine(LoadSpriteAndReplace( Path + "beam_" + index +".png", leftBeam,(t)=>{
            rightBeam.sprite=leftBeam.sprite;
			if (callback != null)
				callback (t);
        }));
        StartCoroutine(LoadSpriteAndReplace( Path + "light_up_" + index + ".png", leftLight,(t)=>
            {
                rightLight.sprite = leftLight.sprite;
            }));
        StartCoroutine(LoadSpriteAndReplace(Path + "beam_on_ground_" + index + ".png", shadow));
    }


    

}
