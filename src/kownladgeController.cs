/*
 * Looks up child objects of this GameObject by fixed hierarchy paths in Start and shows one planet
 * sprite at a time. The sprites dictionary maps lowercase keys to the eight sprite objects.
 * openStarIntruduction hides every sprite and then activates the one whose key is passed in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class kownladgeController : MonoBehaviour {

    GameObject earthsprite, marssprite, mercurysprite, neptunesprite,
        uranussprite, junpitersprite, venussprite, saturnsprite;
    Dictionary<string, GameObject> sprites = new Dictionary<string, GameObject>();
    GameObject curStar;
    GameObject QButton1, QButton2, QButton3, QButton4, QButton5;
    GameObject intruductionlabel;


	/// <summary>
	/// Every Find path must exist under this transform, because .gameObject is read from the result
	/// without a check. Start must also run before openStarIntruduction so the dictionary is
	/// filled.
	/// </summary>
	void Start () {
        earthsprite =  transform.Find("foreground/earthsprite").gameObject;
        marssprite = transform.Find("foreground/marssprite").gameObject;
        mercurysprite = transform.Find("foreground/mercurysprite").gameObject;
        neptunesprite = transform.Find("foreground/neptunesprite").gameObject;
        uranussprite = transform.Find("foreground/uranussprite").gameObject;
        junpitersprite = transform.Find("foreground/junpitersprite").gameObject;
        venussprite = transform.Find("foreground/venussprite").gameObject;
        saturnsprite = transform.Find("foreground/saturnsprite").gameObject;

        sprites["earth"] = earthsprite;
        sprites["mars"] = marssprite;
        sprites["mercury"] = mercurysprite;
        sprites["neptune"] = neptunesprite;
        sprites["uranus"] = uranussprite;
        sprites["junpiter"] = junpitersprite;
        sprites["venus"] = venussprite;
        sprites["saturn"] = saturnsprite;

        curStar =  transform.Find("star").gameObject;
        QButton1 = transform.Find("QButton1").gameObject;
        QButton2 = transform.Find("QButton2").gameObject;
        QButton3 = transform.Find("QButton3").gameObject;
        QButton4 = transform.Find("QButton4").gameObject;
        QButton5 = transform.Find("QButton5").gameObject;
        intruductionlabel = transform.Find("foreground/intruductionlabel").gameObject;
    }

    public void openStarIntruduction(string startname)
    {
        foreach(GameObject o in sprites.Values)
        {
            o.SetActive(false);
        }
        // The key must be one of the eight added in Start, spelled as there, such as "mars" or
        // "junpiter". An unknown key throws KeyNotFoundException after all sprites are already
        // hidden.
        sprites[startname].SetActive(true);
    }
    void Update () {
    }
}
