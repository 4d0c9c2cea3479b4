/*
 * Builds the transition screen shown when play moves to a new big level. Awake places the previous
 * big level's background under bglayer1 and the current one under bglayer2. It sets the current
 * target on the whale in its happy pose and shows the big level's name. When the screen's
 * animation raises its event, the game scene loads. FadeInBgm starts the first background track at
 * half volume.
 */
using UnityEngine;

public class NewMapScene : MonoBehaviour {

	private int currentBigLevel;

	void Awake()
	{
		GameObject bglayer1 = CandyUtils.FindGameObject("NewMapLoading", "bglayer1");
		GameObject bglayer2 = CandyUtils.FindGameObject("NewMapLoading", "bglayer2");
		GameObject whale = CandyUtils.FindGameObject("NewMapLoading", "whale");

        int level = GameManager.Instance.ChooseLevelNo;
        currentBigLevel = GameManager.Instance.GetBigLevelByLevelNo(level);
        // This is the big level just before the current one, so bglayer1 holds the old map's
        // background while bglayer2 holds the new one.
        int previousLevel = currentBigLevel - 1;

		CandyUtils.InstantiatePrefab("Perfabs/Bg/bg"+previousLevel, bglayer1);
		CandyUtils.InstantiatePrefab("Perfabs/Bg/bg"+currentBigLevel, bglayer2);

		GameObject go = CandyUtils.InstantiatePrefab("Perfabs/Target/target" + GameManager.Instance.GetCurrentTarget(),whale);
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.name = "target";
		go.GetComponent<Animator>().Play("happy");
		// With TargetEyeControl disabled, the happy clip is not changed by eye tracking during the
		// transition.
		go.GetComponent<TargetEyeControl>().enabled = false;

        CandyUtils.FindGameObject(this.gameObject, "name").GetComponent<UnityEngine.UI.Text>().text = StringTemplate.Tem("@chooselevel:name" + currentBigLevel).text;

       	// Nothing here loads the game scene directly; loading waits for the animation event, so
       	// the transition clip decides how long this screen stays.
       	gameObject.GetComponent<AnimationEventCallback>().onAnimationEventCallback += OnAnimationEventCallback;
       	
	}

	void OnAnimationEventCallback()
	{
        Loading.Instance.LoadScene(Loading.Scene.Game, 1);

	}

	/// <summary>
	/// 激活新关卡bgm
	/// </summary>
	public void FadeInBgm()
	{
        SampleSound2D.PlayBackground("bgm1",0.5f);
	}



}
