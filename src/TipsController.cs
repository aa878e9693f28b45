/*
 * In the scene with build index 1, plays one randomly chosen image tween and shows tips from the
 * "Tips Prefab" resource using this label and widget. InterScene can skip this or force the first
 * image.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TipsController : MonoBehaviour
{
	public UILabel label;
	public UIWidget tipsWidget;
	public UIPlayTween[] images;
	
	private void Start()
	{
		Scene scene = SceneManager.GetActiveScene();
		if (scene.buildIndex != 1) return;

		int random = Random.Range(0, images.Length);
		if(InterScene.instance != null)
		{
			if(InterScene.instance.useName)
			{
				// MainMenu and Credits skip the tips, and Level1 always gets image 0. The index
				// branch skips 0 and 17 and forces image 0 for 2.
				switch(InterScene.instance.name)
				{
				case "MainMenu": return;
				case "Credits": return;
				case "Level1": random = 0; break;
				}
			}
			else
			{
				switch(InterScene.instance.index)
				{
				case 0: return;
				case 17: return;
				case 2: random = 0; break;
				}
			}
		}
		
		images[random].Play(true);
		Tips tips = Instantiate(Resources.Load<GameObject>("Tips Prefab")).GetComponent<Tips>();

		tips.label = label;
		tips.tipsWidget = tipsWidget;
		tips.Show();
	}
}
