/*
 * Relays clicks on this GameObject's Button to subscribers of OnEndButtonClicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndPanel : MonoBehaviour
{
    public System.Action OnEndButtonClicked;
    private Button btn;
    void Awake()
    {
        // Needs a Button on the same GameObject, or the listener registration below throws.
        btn = gameObject.GetComponent<Button>();
        btn.onClick.AddListener(() =>
        {
            // Nothing happens if no subscriber is attached yet.
            OnEndButtonClicked?.Invoke();
        });
    }
}
