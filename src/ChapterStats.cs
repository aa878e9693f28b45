/*
 * Links chapters of the stats screen into a chain through prevChapter and nextChapter.
 * CheckChapter sets the neighbour flags along the chain, and OnEnter shows one chapter and hides
 * its neighbours.
 */
using UnityEngine;

public class ChapterStats : MonoBehaviour
{
	public ChapterStats prevChapter;
	public ChapterStats nextChapter;
	public LevelStats[] levels;
	public UITexture chapterTexture;
	public UITexture chapterIndicator;
	public UIPlayTween show;
	public UIPlayTween hide;
	public Color chapterColor = Color.white;
	public bool deactivateOnAwake;
	
	private bool chapterChecked;

	public bool hasPrevChapter { get; private set; }
	public bool hasNextChapter { get; private set; }

	private void Awake()
	{
		if(deactivateOnAwake)
			this.gameObject.SetActive(false);
	}

	public void CheckChapter()
	{
		if (chapterChecked) return;

		chapterChecked = true;
		// Unity's object-to-bool conversion makes these false when the link is unset or destroyed.
		hasPrevChapter = prevChapter;
		hasNextChapter = nextChapter;

		// A chapter whose first level is not enabled is cut off from its predecessor, which then
		// reports no next chapter. The chapterChecked guard lets the forward recursion visit each
		// chapter once.
		if(hasPrevChapter && !levels[0].isEnabled)
			prevChapter.hasNextChapter = false;

		if(hasNextChapter)
			nextChapter.CheckChapter();
	}

	public void OnEnter()
	{
		chapterTexture.color = chapterColor;
		chapterIndicator.color = chapterColor;
		
		show.Play(true);

		if (hasPrevChapter)
			prevChapter.OnExit ();

		if (hasNextChapter)
			nextChapter.OnExit ();
	}

	public void OnExit()
	{
		chapterIndicator.color = Color.black;
		hide.Play(true);
	}

	[ContextMenu("asdasd")]
	void Getui()
	{
	}
}
