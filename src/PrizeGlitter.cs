/*
 * Shows this object through EnableGlitter and hides it through To.
 */
using UnityEngine;

public class PrizeGlitter : MonoBehaviour
{
	public void EnableGlitter()
    {
        gameObject.SetActive(true);
    }

    public void To()
    {
        gameObject.SetActive(false);
    }
}
