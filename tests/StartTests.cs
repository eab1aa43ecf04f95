using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

// Mono's Windows Forms must not be used from two threads at once: the form tests share one collection.
[Collection("WinForms")]
public class StartTests
{
    // Main runs the ListForm window; the test closes it as soon as it is idle.
    [Fact]
    public void MainRunsTheListForm()
    {
        string shown = null;
        EventHandler close = (s, e) =>
        {
            Form form = Application.OpenForms.Cast<Form>().FirstOrDefault();
            if (form != null)
            {
                shown = form.GetType().FullName + " " + form.Visible;
                form.Close();
            }
        };
        Application.Idle += close;
        try
        {
            Assert.Equal(0, Module1.Main(new string[0]));
        }
        finally
        {
            Application.Idle -= close;
        }
        Assert.Equal("pkglistw.ListForm True", shown);
    }
}
