using System;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.ViewModel;
using Xunit;

namespace QuareRix.Tests
{
    public class WeightMaskCheckTests
    {
        // OK в окне маски: принятая маска закрывает окно с DialogResult = true, отвергнутая оставляет его открытым.
        private static bool Accepted(WeightMaskTypeDto type, string mask)
        {
            var viewModel = new AddEditWeightMaskViewModel(new WeightMaskDto { Id = Guid.NewGuid(), Name = "Маска", Type = type, MaskText = mask });
            bool? result = null;
            viewModel.CloseView += (s, e) => result = e.DialogResult;
            viewModel.OkCommand.Execute(null);
            // If CloseView is never raised the result stays null, which also counts as rejected.
            return result == true;
        }

        /// <summary>
        /// Each rejected case differs from an accepted one by a small change, such as a final X
        /// instead of K, or letters missing or out of place. An empty mask is rejected.
        /// </summary>
        [Theory]
        [InlineData("22CCCCCWWWWWK", true)]
        [InlineData("2NCCCCCQQQQQF", true)]
        [InlineData("22CCCCCWWWWWX", false)]
        [InlineData("22WWWWWK", false)]
        [InlineData("CC1CCWWWWWK", false)]
        [InlineData("N1NCCCWWWWK", false)]
        [InlineData("22CCCCCQK", true)]
        [InlineData("2CCCCCK", false)]
        [InlineData("2CCCCCWWWQQQK", false)]
        [InlineData("", false)]
        public void ClassicMask(string mask, bool accepted)
        {
            Assert.Equal(accepted, Accepted(WeightMaskTypeDto.Classic, mask));
        }
    
        /// <summary>
        /// Both the &lt;name&gt; and 'name' group syntaxes are accepted. Accepted masks have a code
        /// group and exactly one of weight or qty. A mask with neither, with both, with a repeated
        /// group name, or that does not parse is rejected.
        /// </summary>
        [Theory]
        [InlineData(@"^22(?<code>\d{5})(?<weight>\d{5})\d$", true)]
        [InlineData(@"^2(?'node'\d)(?'code'\d{5})(?'qty'\d{5})\d$", true)]
        [InlineData(@"^22(\d{5})(?<weight>\d{5})\d$", false)]
        [InlineData(@"^(?<code>\d{5})(?'code'\d{5})(?<qty>\d)$", false)]
        [InlineData(@"^(?<node>\d)(?<node>\d)(?<code>\d{5})(?<qty>\d)$", false)]
        [InlineData(@"^(?<code>\d{5})\d{5}$", false)]
        [InlineData(@"^(?<code>\d{5})(?<weight>\d{5})(?<qty>\d)$", false)]
        [InlineData(@"^(?<code>\d{5})(?<weight>\d{5})(?<weight>\d{5})$", false)]
        [InlineData(@"^(?<code>\d{5})(?<weight>\d{5}$", false)]
        public void RegexMask(string mask, bool accepted)
        {
            Assert.Equal(accepted, Accepted(WeightMaskTypeDto.Regexp, mask));
        }
    }
}
