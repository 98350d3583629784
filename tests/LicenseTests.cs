/*
 * Checks that licence keys are refused, both by the static key check and by the register dialog.
 * The dialog is driven by writing its private key box and calling its private click handler
 * through reflection, then reading its private label and list back.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using a;
using PelviRix;
using Xunit;

public class LicenseTests
{
    [Fact]
    public void Key_check_refuses_an_empty_and_a_made_up_key()
    {
        Assert.False(LicenseKeyAttribute.IsValidKey(""));
        Assert.False(LicenseKeyAttribute.IsValidKey("bm73KICiv1K1UJA9ENXtvU=="));
    }

    [Theory]
    [InlineData(" \r\n", "Please enter a licence key.")]
    [InlineData("bm90IGEg\r\na2V5IGF0IGFsbA==", "The key was refused")]
    public void Register_shows_the_refusal_in_the_dialog_and_stores_no_key(string key, string message)
    {
        using (RegisterDialog dialog = new RegisterDialog("No licence"))
        {
            dialog.Show();
            Field<TextBox>(dialog, "keyTextBox").Text = key;
            // The handler gets a null sender and null event data. A blank key and a key split over
            // two lines must each end in a message, four list entries and no key file.
            typeof(RegisterDialog).GetMethod("OnRegisterButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null, null });

            Assert.StartsWith(message, Field<Label>(dialog, "messageLabel").Text);
            Assert.Equal(4, Field<ListView>(dialog, "licenseListView").Items.Count);
            Assert.False(File.Exists(LicenseKeyAttribute.KeyFile));
        }
    }

    private static T Field<T>(RegisterDialog dialog, string name)
    {
        // GetField returns null for a name it cannot find, so a renamed field makes this throw a
        // NullReferenceException.
        return (T)typeof(RegisterDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
    }
}
