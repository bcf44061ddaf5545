using System.Linq;
using System.Windows.Forms;
using DataNavigatorControl;
using Xunit;

namespace DataNavigator.Tests
{
    public class DemoTests
    {
        [Fact]
        public void StartShowsFirstRowOfTwenty()
        {
            using (Form1 form = new Form1())
            {
                form.Show();
                DataNavigator dn = form.Controls.OfType<DataNavigator>().Single();
                dn.Refresh();

                Assert.Equal("Data Navigator Demo", form.Text);
                Assert.Equal("Item 0", form.Controls.OfType<TextBox>().Single().Text);
                Assert.Equal("1 of 20", dn.Controls.OfType<Label>().Single().Text);
                Assert.Equal(8, dn.Controls.Count - 1);
            }
        }
    }
}
