/*
 * Shows a popup that reports free hints. GetFreeHint creates it from its prefab, shows the count
 * and adds the hints to GameManager; closing it plays the out animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetHintUI : MonoBehaviour {


    public static void GetFreeHint(int hintNum)
    {
        var getUIGo = CandyUtils.InstantiatePrefab("Perfabs/Home/GetHintUI");
        getUIGo.name = "GetHintUI";
        var getUI = getUIGo.GetComponent<GetHintUI>();
        getUI.ShowFreeHint(hintNum);
        // The hints are credited when the popup opens, not when it is closed.
        GameManager.Instance.AddTipHintCount(hintNum);
    }



    // Use this for initialization
    void Awake () {
        Canvas canvas = this.gameObject.GetComponent<Canvas>();
        var cameraGo = GameObject.Find("UICamera");
        if (!cameraGo)
        {
            cameraGo = GameObject.Find("Main Camera");
        }
        // Prefers the UI camera and falls back to the main camera.
        canvas.worldCamera = cameraGo.GetComponent<Camera>();
        var closeButtonGo = CandyUtils.FindGameObject(this.gameObject, "close");
        var closeButton = closeButtonGo.GetComponent<Button>();
        closeButton.onClick.AddListener(OnCloseClick);
        CandyUtils.AutoSetLabel(this.gameObject);
        closeButtonGo.AddComponent<ButtonSoundEffect>().sound = "general_click";
        
    }

    public void ShowFreeHint(int hintNum)
    {
        var numText=CandyUtils.FindGameObject(this.gameObject, "num");
        numText.GetComponent<Text>().text = hintNum.ToString();
    }

    // Use this for initialization
    void Start () {
		
	}


    void OnCloseClick()
    {
        // Reuses the getcloth@out animation clip name.
        this.gameObject.GetComponent<Animator>().Play("getcloth@out");
    }





    // Update is called once per frame
    void Update () {
		
	}
}
