using UnityEngine;
using System.Collections;

/// <summary>
/// Plays on the player's death, then hands the death on to the lives: LifeManager takes a life and
/// respawns the player through Respawn.OnStop, or opens the ads menu at the last life.
/// </summary>
public class DeathEffect : MonoBehaviour, IRespawn
{
    public static DeathEffect instance;

    public bool activeEffect = true;
    public ParticleSystem effect;
    public float duration = 1f;

    bool playing;
    bool wasActive;

    void Awake()
    {
        instance = this;
        Respawn.AddToRespawnList(this, 0);
    }

    public void PlayEffect()
    {
        // Killers may report the same death again while the effect plays.
        if (playing)
        {
            return;
        }
        playing = true;
        StartCoroutine(Effect());
    }

    IEnumerator Effect()
    {
        PlayerDot player = PlayerDot.instance;
        // The player is held still until it respawns, so Respawn's fall check does not kill it
        // again meanwhile.
        wasActive = player.activate;
        if (wasActive)
        {
            player.activate = false;
        }
        if (effect)
        {
            effect.transform.position = player.transform.position;
            effect.Play();
        }
        yield return new WaitForSeconds(duration);
        EventDelegate respawn = new EventDelegate(player.GetComponent<Respawn>(), "OnStop");
        // The full game's lives are endless, as LifeLabel shows them: a death there costs none.
        if (BuyGame.instance.WasPurchased()) respawn.Execute();
        else LifeManager.OnPlayerDied(respawn);
    }

    public void ReInit()
    {
        if (!playing)
        {
            return;
        }
        playing = false;
        if (wasActive)
        {
            PlayerDot.instance.activate = true;
        }
    }
}
