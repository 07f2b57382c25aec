using System.Drawing;
using System.Windows.Forms;
using BraroLin.TeldeLin.Mobile.Client.Layouts;
using Xunit;

namespace TeldeLin.Mobile.Client.Tests
{
    public class GridLayoutTests
    {
        [Fact]
        public void PlacesTitleContentHintLayoutAndReflowsWhenRowCollapses()
        {
            var title = new Label();
            var autoLabel = new Label { Height = 30 };
            var collapsed = new Label();
            var text = new Panel();
            var left = new Button();
            var right = new Button();
            var hint = new Label { Height = 10 };

            var layout = new GridLayout { ActualRect = new Rectangle(0, 0, 240, 300) };
            layout.Rows.Add(SizeMode.Exact, 20);
            layout.Rows.Add(SizeMode.Auto, 0);
            var collapsedRow = layout.Rows.Add(SizeMode.Exact, 50);
            layout.Rows.Add(SizeMode.Stretch, 1);
            layout.Rows.Add(SizeMode.Stretch, 2);
            layout.Rows.Add(SizeMode.Exact, 20);
            layout.Cols.Add(SizeMode.Exact, 60);
            layout.Cols.Add(SizeMode.Stretch);
            collapsedRow.Visibility = Visibility.Collapsed;

            var buttons = new GridLayout();
            buttons.Rows.Add(SizeMode.Stretch);
            buttons.Cols.Add(SizeMode.Stretch);
            buttons.Cols.Add(SizeMode.Stretch);
            buttons.Content.Add(new ControlWrapper(left, 0, 0));
            buttons.Content.Add(new ControlWrapper(right, 0, 1));

            layout.Content.Add(new ControlWrapper(title, 0, 0, 1, 2) { Margin = Margin.ZeroMargin });
            layout.Content.Add(new ControlWrapper(autoLabel, 1, 0) { HeightMode = SizeMode.Exact });
            layout.Content.Add(new ControlWrapper(collapsed, 2, 0));
            layout.Content.Add(new ControlWrapper(text, 3, 1));
            // The nested layout gets the whole 240 by 151 cell with no margin and splits it into
            // two 120-wide columns.
            layout.Content.Add(new LayoutWrapper(buttons, 4, 0, 1, 2) { Margin = Margin.ZeroMargin });
            // The last row starts at 280, so bottom alignment puts the 10-pixel hint at 300 - 2 -
            // 10 = 288.
            layout.Content.Add(new ControlWrapper(hint, 5, 0, 1, 2) { HeightMode = SizeMode.Exact, VerticalAlignment = VerticalAlignment.Bottom });
            // The default margin is 2 per side. The rows are 20, then auto 34 (label 30 plus
            // margins), then collapsed 0, then 20 for the last. The two stretch rows share the
            // remaining 226 at 1:2 as 75 and 151, and the later row takes the fraction. The
            // columns are 60 and 180.
            layout.AllocateContent();

            Assert.Equal(new Rectangle(0, 0, 240, 20), title.Bounds);
            Assert.Equal(new Rectangle(2, 22, 56, 30), autoLabel.Bounds);
            Assert.False(collapsed.Visible);
            Assert.Equal(new Rectangle(62, 56, 176, 71), text.Bounds);
            Assert.Equal(new Rectangle(2, 131, 116, 147), left.Bounds);
            Assert.Equal(new Rectangle(122, 131, 116, 147), right.Bounds);
            Assert.Equal(new Rectangle(2, 288, 236, 10), hint.Bounds);

            // Changing visibility lays the grid out again without another AllocateContent call.
            // The 50-pixel row leaves 176 for the stretch rows, split 58 and 118.
            collapsedRow.Visibility = Visibility.Visible;

            Assert.True(collapsed.Visible);
            Assert.Equal(new Rectangle(2, 56, 56, 46), collapsed.Bounds);
            Assert.Equal(new Rectangle(62, 106, 176, 54), text.Bounds);
            Assert.Equal(new Rectangle(2, 164, 116, 114), left.Bounds);
        }

        [Fact]
        public void InvisibleRowKeepsItsSpaceButHidesContent()
        {
            var first = new Label();
            var second = new Label();
            var layout = new GridLayout { ActualRect = new Rectangle(0, 0, 100, 100) };
            var row = layout.Rows.Add(SizeMode.Exact, 40);
            layout.Rows.Add(SizeMode.Stretch);
            layout.Cols.Add(SizeMode.Stretch);
            layout.Content.Add(new ControlWrapper(first, 0, 0));
            layout.Content.Add(new ControlWrapper(second, 1, 0) { Margin = Margin.ZeroMargin });
            // Invisible, unlike Collapsed, keeps the row's 40 pixels, so the second label still
            // starts at y 40.
            row.Visibility = Visibility.Invisible;
            layout.AllocateContent();

            Assert.False(first.Visible);
            Assert.Equal(new Rectangle(0, 40, 100, 60), second.Bounds);
        }
    }
}
