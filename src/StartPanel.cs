using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StartPanel : MonoBehaviour
{
    public Action BeginGameEvent;
    private Button startBtn;

    [SerializeField]
    private GameObject tipsRoot;

    private void Awake()
    {
        startBtn = GameUtilities.GetT<Button>(transform, "Button");
        startBtn.onClick.AddListener(() =>
        {
            BeginGameEvent?.Invoke();
        });
        // The tips are shown for 5 seconds only once, on Awake, and are not shown again when the
        // panel is re-enabled.
        StartCoroutine("ShowTips");
    }

    private void OnEnable()
    {

    }

    private void OnDisable()
    {
        // Hiding the panel stops ShowTips, so the tips are hidden here rather than left on for
        // the next time the panel shows.
        GameUtilities.SetActiveEx(tipsRoot, false);
    }

    IEnumerator ShowTips()
    {
        GameUtilities.SetActiveEx(tipsRoot, true);
        yield return new WaitForSeconds(5);
        GameUtilities.SetActiveEx(tipsRoot, false);
    }
} 
