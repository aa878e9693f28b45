/*
 * Decides at scene start whether to ask the player to turn the HUD on or off. When no question is
 * needed, it applies the stored choice by showing onYes or onNo, enables buttonsController and
 * hides itself. Otherwise it disables buttonsController and waits for the loading screen; OnSelect
 * then stores the answer and clears the ask flag so later loads skip the question.
 */
using UnityEngine;
using System.Collections;

public class OptionSelector : MonoBehaviour, ILoadingScreen {
    public UIPlayTween tweener;
    public UnityEngine.GameObject onYes;
    public UnityEngine.GameObject onNo;
    public UnityEngine.GameObject buttonsUI;
    public GameButtonsUIController buttonsController;
    public bool alwaysAsk;
    public bool neverAsk;
    public bool askAllPlatforms;

    void Awake()
    {
        if (neverAsk)
        {
            buttonsController.enabled = true;
            onNo.SetActive(true);
            gameObject.SetActive(false);
            GlobalConfig.SaveAskHUD(false);
        }
        else
        {
            if (alwaysAsk)
            {
                GlobalConfig.SaveAskHUD(true);
            }
            // On PC without askAllPlatforms nothing is applied here and the selector stays active.
            if (!GlobalConfig.IsPc() || askAllPlatforms)
            {
                if (GlobalConfig.AskHUD())
                {
                    LoadingScreen.AddLoadingScreenListener(this);
                    buttonsController.enabled = false;
                }
                else
                {
                    buttonsController.enabled = true;
                    if (GlobalConfig.HUD())
                    {
                        onYes.SetActive(true);
                    }
                    else
                    {
                        onNo.SetActive(true);
                    }
                    gameObject.SetActive(false);
                }
            }
        }
    }

    IEnumerator Start()
    {
        // Start does not run once Awake has hidden this object, so buttonsUI is only hidden, a
        // frame in, in the branches that keep the selector active.
        yield return new WaitForEndOfFrame();
        buttonsUI.SetActive(false);
    }

    public void OnSelect(bool enableHUD)
    {
        GlobalConfig.SaveHUD(enableHUD);
        buttonsController.enabled = true;
        if (enableHUD)
        {
            onYes.SetActive(true);
        }
        else
        {
            onNo.SetActive(true);
        }
        gameObject.SetActive(false);
        tweener.Play(true);
        GlobalConfig.SaveAskHUD(false);
    }

    public void OnLoadEnd()
    {
        tweener.Play(true);
    }

    public void OnLoadStart()
    {

    }
}
