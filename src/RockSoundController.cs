using UnityEngine;

/// <summary>
/// Loops the drag sound while the rock slides sideways and plays a one-shot on hitting the ground
/// after a fall.
/// </summary>
public class RockSoundController : MonoBehaviour {

    [Range(0,0.25f)]
    public float pauseAfterSeconds = 0.25f; // tiempo quieta tras el cual se para el sonido de arrastre

    // estados del sonido
    enum SoundState
    {
        PLAYING,
        STOPED
    }

    Vector3 lastPosition;
    AudioSource source;
    SoundState currentState;
    float pauseTimer;
    Rigidbody rigid;
    Vector3 lastVelocity;

    public AudioClip draggingClip;
    public AudioClip fallingClip;

    void Awake()
    {
        lastPosition = transform.position; // cada vez que recomienza calculo la nueva posición
        source = GetComponent<AudioSource>();
        // currentState starts as PLAYING, so setting STOPED here pauses the source before it has a
        // clip.
        setState(SoundState.STOPED);
        rigid = GetComponent<Rigidbody>();
        lastVelocity = rigid.velocity;
    }

    void LateUpdate() // se hace al final del frame, cuando ya se ha movido la piedra
    {
        // Velocity stored at frame end so OnCollisionEnter sees the speed from before the impact.
        if(rigid) lastVelocity = rigid.velocity;

        float deltaX = transform.position.x - lastPosition.x;
        // Only world x is measured, so sideways moves along z alone count as still.
        if (Mathf.Abs(deltaX) > 0.01) //no mide positivo ni negativo horizontal, solo si se ha desplazado
        {
            // Falling faster than 0.5 does not play dragging; it counts towards stopping.
            if(rigid.velocity.y >= -0.5f)
            {
                pauseTimer = 0; // mientras se arrastra no cuenta el tiempo quieta
                setState(SoundState.PLAYING); // se arrastra sin caer: suena el arrastre
            }
            else
            {
                pauseTimer += Time.deltaTime;
                if (pauseTimer >= pauseAfterSeconds)
                {
                    setState(SoundState.STOPED);
                }
            }
        }
        else
        {
            pauseTimer += Time.deltaTime; // se va contando el tiempo quieta
            if(pauseTimer >= pauseAfterSeconds)
            {
                setState(SoundState.STOPED); // si se queda quieta el tiempo suficiente se para el sonido
            }
        }

        lastPosition = transform.position;
    }

    void setState(SoundState newState) //en función del delta de posición del marco decido si paro o sigo
    {
        // Only changes trigger audio, so a playing loop is not restarted every frame.
        if (currentState != newState)
        {
            if(newState == SoundState.PLAYING) 
            {
                // The timer resets on every start of play, giving a full pause interval before
                // stopping.
                pauseTimer = 0;
                source.loop = true;
                source.clip = draggingClip;
                source.Play();
            }
            else {
                // Paused, not stopped, so it can resume.
                source.Pause();
            }
            currentState = newState;
        }
    }

    public void OnCollisionEnter(Collision c)
    {
        // Only a fall faster than 0.5 into layer 10 plays the impact clip, replacing the drag
        // loop.
        if (lastVelocity.y < -.5 && c.gameObject.layer == 10) // se da cuenta de cuando esta cayendo y choca con el suelo
        {
            source.loop = false;
            source.clip = fallingClip;
            source.Play();
            currentState = SoundState.STOPED; // el golpe sustituye al arrastre, que vuelve a sonar si sigue deslizando
        }
    }
	
}
