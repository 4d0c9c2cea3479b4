/*
 * Each time the panel is enabled, shows the last photo CandyUtils took on the "pic" RawImage.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 完成展示类
/// </summary>
public class SuccessUI : MonoBehaviour {

    RawImage screenShootImage;

    void Awake()
    {
        screenShootImage = CandyUtils.FindGameObject(this.gameObject, "pic").GetComponent<RawImage>();
    }

	// Use this for initialization
	void Start () {
		
	}
    void OnEnable()
    {
        // The texture is read again on every enable, so the panel shows whichever photo is current
        // at that moment.
        screenShootImage.texture = CandyUtils.lastTakePhotoTexture;
    }
}
