using Pigeon;
using TMPro;
using UnityEngine;

public class RebindButton : MonoBehaviour
{
    public enum InputBindings
    {
        Movement,
        Jump,
        Sprint,
        PrimaryAction,
        SecondaryAction,
        PrimaryInteract,
        SecondaryInteract,
        ScrollAction
    }

    /// <summary>
    /// This button component
    /// </summary>
    Button button;

    /// <summary>
    /// Text to display the input key of the binding.
    /// </summary>
    public TextMeshProUGUI text;

    public MenuController menuController;

    public InputBindings inputBinding;

    void Start()
    {
        button = GetComponent<Button>();

        // Rebind when button is pressed.
        button.OnClickDown.AddListener(() => 
        {
            // The rebind callback gets the new key text, or null if nothing was bound.
            menuController.RemapInput(inputBinding, OnInputActionBound);
        });

        // Ignore button events while waiting for a rebind.
        button.OnClickDown.AddListener(() =>
        {
            button.ignoreEvents = true;
        });

        text.text = menuController.GetInputKeybind(inputBinding);
    }

    // Resume button events after the rebind is complete.
    private void OnInputActionBound(string input)
    {
        // On null (a cancel) the text keeps the old key.
        if (input != null)
        {
            text.text = input;
        }
        button.ignoreEvents = false;
    }
}
