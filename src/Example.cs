using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows how to call DialogWindow.ShowDialog.
/// </summary>
public class Example : MonoBehaviour
{
    [SerializeField] private Text Text;
  
    // Example showing how to call the MessageBox
    public void MakeExample1()
    {
        // The result arrives through the callback, not as a return value.
        DialogWindow.ShowDialog("This is Example 1", res =>
        {
            if (res == DialogResult.Ok)
                Text.text = "User has pressed OK";
            else
                Text.text = "User has cancelled window";
        });
    }

    // Another example showing how to call the MessageBox
    public void MakeExample2()
    {
        // Cleared before showing the dialog. The callback only logs, so the text stays empty.
        Text.text = "";
        DialogWindow.ShowDialog("This is Example 2", res =>
        {
            Debug.Log("You have pressed " + res);
        });
    }
}
