/*
 * Runs a two-stage tutorial by swapping the Action that Update calls each frame. StartTutorial
 * shows the rombs, the current point and the screen limit and begins with Connect, which advances
 * through the points as the first romb reaches each one on screen. After the last point it
 * switches to Tap, which ends the tutorial on a fresh press, tells the menu and saves that the
 * tutorial was shown.
 */
using UnityEngine;
using System;

public class PerspectiveTutorial : MonoBehaviour
{
    public Transform[] rombs;
    public Transform[] points;
    public float connectDistance;

    public GameObject screenLimit;

    public UIPlayTween part1;
    public UIPlayTween part2;

    private MMenu menu;
    private int currentPoint;
    private Camera cam;
    private Action action;
    private AudioSource source;

    void Awake()
    {
        cam = Camera.main;
        // Disabled until StartTutorial assigns action, because Update calls it without a null
        // check.
        enabled = false;
        gameObject.SetActive(false);
        source = GetComponent<AudioSource>();
    }

    public void StartTutorial(MMenu m)
    {
        gameObject.SetActive(true);
        menu = m;
        enabled = true;
        foreach (Transform t in rombs) t.gameObject.SetActive(true);
        points[currentPoint].gameObject.SetActive(true);
        screenLimit.SetActive(true);
        part1.Play(true);
        action = Connect;
    }

    public void HideTutorial()
    {
        enabled = false;
        gameObject.SetActive(false);
    }

    void Update()
    {
        action();
    }

    void Connect()
    {
        Vector3 rombScreenPos = cam.WorldToScreenPoint(rombs[0].position);
        // Reprojects the romb at the point's camera depth so both sit at the same depth; the
        // Vector2 conversion then ignores world z when measuring.
        rombScreenPos.z = cam.transform.InverseTransformPoint(points[currentPoint].position).z;
        Vector3 rombPosition = cam.ScreenToWorldPoint(rombScreenPos);
        float dist = Vector2.Distance(rombPosition, points[currentPoint].position);

        if (dist < connectDistance)
        {
            points[currentPoint].gameObject.SetActive(false);
            currentPoint++;

            if (currentPoint < points.Length)
                points[currentPoint].gameObject.SetActive(true);
            source.Play();
        }

        // Checked in the same frame as the last connection, so Tap takes over at once.
        if (currentPoint >= points.Length)
        {
            foreach (Transform t in rombs) t.gameObject.SetActive(false);
            part1.Play(false);
            part2.Play(true);
            action = Tap;
        }
    }

    void Tap()
    {
        // A touch or mouse press that begins in this stage counts, not one still held from the drag.
        // It is checked every frame while the component is enabled.
        if ((Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began) || Input.GetMouseButtonDown(0))
        {
            enabled = false;
            menu.OnTutorialEnd();
            screenLimit.SetActive(false);
            GlobalConfig.SaveShownPerspective(true);
            part2.Play(false);
        }
    }
}
