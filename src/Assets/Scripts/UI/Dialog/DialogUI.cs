/*
 * Shows the dialog panel. StartDialog sets the avatar, hidden when it is null, and clears the text
 * and buttons. ReadLine fills the text and one button per option, then polls every frame for a
 * click. EndDialog hides the panel. Clicks arrive through TextClicked and OptionClicked, which set
 * the fields that ReadLine polls.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DialogUI : MonoBehaviour {

    public Text questionText;

    bool next;
    int answer = -1;
    Button[] buttons;
    Image image;

    // Use this for initialization
    void Awake () {
        image = transform.FindChild("Avatar").GetComponent<Image>();
        buttons = GetComponentsInChildren<Button>();
        foreach (Button button in buttons) button.gameObject.SetActive(false);
    }
	
    public IEnumerator StartDialog(Sprite sprite)
    {
        gameObject.SetActive(true);

        image.sprite = sprite;
        image.enabled = sprite != null;
            
        questionText.text = null;
        foreach (Button button in buttons) button.gameObject.SetActive(false);
        yield break;
    }

    public IEnumerator EndDialog()
    {
        gameObject.SetActive(false);
        questionText.text = null;
        yield break;
    }

    public IEnumerator ReadLine(string text, string[] options, OptionChooser optionChooser) 
    {
        questionText.text = text;

        // Options beyond the number of buttons are not shown, and buttons beyond the options are
        // hidden.
        for (int i = 0; i < buttons.Length; i++)
        {
            if (options != null && i < options.Length)
            {
                buttons[i].gameObject.SetActive(true);
                buttons[i].GetComponentInChildren<Text>().text = options[i];
            } else
            {
                buttons[i].gameObject.SetActive(false);
            }
        }

        while ((optionChooser == null && !next) || (optionChooser != null && answer == -1)) yield return null;
        // With a chooser the wait above ends on an OptionClicked index, and without one it ends on
        // a TextClicked.
        if (optionChooser != null) optionChooser.result = answer;
        // Both flags are cleared after every line, including option lines where a text click may
        // have set next.
        next = false;
        answer = -1;
        yield break;
    }
	/// <summary>
	/// The index is stored as given, and DialogController uses it to pick the i-th filtered option.
	/// </summary>
	public void OptionClicked(int option)
    {
        answer = option;
    }

    public void TextClicked()
    {
        next = true;
    }
}
