/*
 * Passes clicks on this object's Button to OnOverButtonClicked, if a listener is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class OverPanel : MonoBehaviour
{
    public Action OnOverButtonClicked;
    private Button btn;

    private void Awake()
    {
        btn = gameObject.GetComponent<Button>();
        btn.onClick.AddListener(() =>
        {
            OnOverButtonClicked?.Invoke();
        });
    }
}
