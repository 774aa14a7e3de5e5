/*
 * Opens the feedback form for a client id, checks that the id shows in its project box, then
 * clicks submit with the email box still empty and expects the invalid-address message with the
 * submit button left enabled.
 */
using System.Windows.Forms;
using Xunit;
using static TestFields;

public class FeedbackFormTests
{
    [Fact]
    public void AnEmptyEmailIsRefusedBeforeAnythingIsSent()
    {
        using (FeedbackForm form = new FeedbackForm("client-id"))
        {
            form.Show();
            Assert.Equal("client-id", Field<TextBox>(form, "txtProj").Text);
            Button submit = Field<Button>(form, "btnReg");

            submit.PerformClick();

            Assert.Equal("The value entered is not a valid email address", Field<Label>(form, "lblBad").Text);
            Assert.True(submit.Enabled);
        }
    }
}
