/*
 * Holds the girl's visible state and changes it on request. Hair is swapped in pairs of objects,
 * hair colour is painted by two render-texture painters tracked by a completion checker, and
 * eyelashes, mouth and blusher are sprites loaded by index. ChangeUnit treats a sprite and its
 * mesh as alternates: clearing the sprite shows the mesh, and loading one hides the mesh once the
 * load callback runs. Start clears all three sprites and resets the hair counter.
 */
using UnityEngine;

public class BedroomNPC : BaseLoad
{

    public enum GirlStates
    {
        standby_1,
        standby_2,
        standby_3

    }
    const string EyeLashPath = "Level3/Prop/EyeLash/eyelash_";
    const string MouthPath = "Level3/Prop/LipGloss/mouth_";
    const string BlusherPath = "Level3/Prop/Blusher/blusher_face_";


    [SerializeField]
    Animator girl;
    [SerializeField]
    GameObject[] hairs;
    /// <summary>
    /// Pair index into hairs: pair n is hairs[2n], which gets hidden, and hairs[2n+1], which gets
    /// shown.
    /// </summary>
    int curHairTip;
    [SerializeField]
    RenderTexturePainter hairPainter;
    [SerializeField]
    RenderTexturePainter backHairPaiter;
    [SerializeField]
    PaintCompleteChecker checker;

    [SerializeField]
    SpriteRenderer preEyeLash;
    [SerializeField]
    SpriteRenderer blusher;
    [SerializeField]
    SpriteRenderer mouth;
    [SerializeField]
    SpriteRenderer eyelash;

    [SerializeField]
    MeshRenderer mesh_blusher;
    [SerializeField]
    MeshRenderer mesh_mouth;
    [SerializeField]
    MeshRenderer mesh_eyelash;

    public Vector3 blusherPos { get { return blusher.transform.position; } }
    public Vector3 eyeLashPos { get { return eyelash.transform.position; } }
    public Vector3 mouthPos { get { return mouth.transform.position; } }

    void Start()
    {
        InitEyelash();
        InitMouth();
        InitBlusher();
        
        curHairTip = 0;
    }

    void ChangeUnit(string path, SpriteRenderer renderer, MeshRenderer mesh)
    {
        if (renderer == null)
        {
            print("BedroomNPC.ChangeUnit err!");
            return;
        }

        if(renderer.sprite != null)
        {
            // The old sprite's texture is destroyed before a new load, so each swap frees the
            // previous texture.
            DestroyImmediate(renderer.sprite.texture);
            renderer.sprite = null;
        }

        if (string.IsNullOrEmpty(path))
        {
            if(mesh != null)
            {
                mesh.enabled = true;
            }
            renderer.enabled = false;
        }
        else
        {
            renderer.enabled = true;
            // The mesh is hidden only in the load callback, so it stays visible until the new
            // sprite is in place.
            StartCoroutine(LoadSpriteAndReplace(path, renderer, (t) =>
            {
                if(mesh != null)
                {
                    mesh.enabled = false;
                }
            }));
        }
    }

    public void ChengeAni()
    {
        girl.SetTrigger("ChangeState");
    }

    public void ChangeHair(System.Action OnSuccess)
    {
        // With 6 hairs, calls 1 to 3 swap pairs 0/1, 2/3 and 4/5; the 4th call finds 3*2 >= 6 and
        // runs OnSuccess. The counter keeps rising, so any later call runs it again.
        if (curHairTip * 2 >= hairs.Length)
        {
            if (OnSuccess != null)
            {
                OnSuccess();
            }
        }
        else
        {
            hairs[2 * curHairTip].SetActive(false);
            hairs[2 * curHairTip + 1].SetActive(true);
        }
        curHairTip++;
    }

    public void ColorHair(bool paint, Vector3 pos, System.Action OnSuccess = null)
    {
        if (paint)
        {
            hairPainter.Drawing(pos);
            backHairPaiter.Drawing(pos);

            checker.Drawing(pos, null);
            // Colouring counts as done above 98% checker progress, tested after every painted
            // point.
            if (checker.Progress > 0.98f)
            {
                ChengeAni();
                StartCoroutine(DelayHidePariter());
                if (OnSuccess != null)
                {
                    OnSuccess();
                }
            }
        }
        else
        {
            hairPainter.EndDraw();
            backHairPaiter.EndDraw();
            checker.EndDraw();
        }
    }

    System.Collections.IEnumerator DelayHidePariter()
    {
        // The two 0.2 s pauses hide the hair objects first and the painters after them.
        yield return new WaitForSeconds(0.2f);

        for (int i = 0; i < hairs.Length; i++)
        {
            hairs[i].SetActive(false);
        }

        yield return new WaitForSeconds(0.2f);

        hairPainter.gameObject.SetActive(false);
        backHairPaiter.gameObject.SetActive(false);
    }

    public void InitEyelash()
    {
        ChangeEyeLash(-1);
        preEyeLash.color = new Color(1, 1, 1, 0);
    }

    public void ShowPreEyeLash()
    {
        preEyeLash.color = Color.white;
        if (preEyeLash.sprite == null)
        {
            // Loads eyelash_-1.png (EyeLashPath + -1) as the preview when no preview sprite is
            // loaded yet.
            StartCoroutine(LoadSpriteAndReplace(EyeLashPath + -1 + ".png", preEyeLash, (t) =>
            {
                mesh_eyelash.enabled = false;
            }));
        }
        else
        {
            mesh_eyelash.enabled = false;
        }
    }

    public void ChangeEyeLash(int index)
    {
        if (index < 0)
        {
            ChangeUnit(null, eyelash, mesh_eyelash);
        }
        else if(preEyeLash.sprite != null)
        {
            StartCoroutine(LoadSpriteAndReplace(EyeLashPath + index + ".png", eyelash, (t) =>
            {
                eyelash.enabled = true;
                mesh_eyelash.enabled = false;
                preEyeLash.color = new Color(1, 1, 1, 0);
            }));
        }
        else
        {
            ChangeUnit(EyeLashPath + index + ".png", eyelash, mesh_eyelash);
        }
    }

    public void InitMouth()
    {
        ChangeMouth(-1);
    }

    public void ChangeMouth(int index) 
    {
        if (index < 0)
        {
            // The mouth has no mesh fallback, so clearing it only hides the sprite.
            ChangeUnit(null, mouth, null);
        }
        else
        {
            ChangeUnit(MouthPath + index + ".png", mouth, null);
        }
    }

    public void InitBlusher()
    {
        ChangeBlusher(-1);
    }

    public void ChangeBlusher(int index)
    {
        if (index < 0)
        {
            ChangeUnit(null, blusher, mesh_blusher);
        }
        else
        {
            ChangeUnit(BlusherPath + index + ".png", blusher, mesh_blusher);
        }
    }
}
