using System.Collections.Generic;
using UIC.UIElementModels.List;
using Xunit;

namespace Tests.UICmodels
{
    public class ListStateTests
    {
        class Item : ListItemBaseModel
        {
            public Item(ListStateAndBackground s) : base(s, null) { }
            public override bool IsSame(ListItemBaseModel p) => p == this;
        }

        [Fact]
        public void MovingTheSelectionRepaintsBothRows()
        {
            ListStateAndBackground.FocusedColor = "focused";
            ListStateAndBackground.TransparentColor = "none";
            var state = new ListStateAndBackground();
            var a = new Item(state);
            var b = new Item(state);
            var repainted = new List<object>();
            a.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(ListItemBaseModel.BackColor)) repainted.Add(s); };
            b.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(ListItemBaseModel.BackColor)) repainted.Add(s); };

            state.OnFocus(true);
            state.OnSelect(a, true);
            state.OnSelect(b, true);

            Assert.Equal("none", a.BackColor);
            Assert.Equal("focused", b.BackColor);
            Assert.Equal(new object[] { a, a, b }, repainted);
        }
    }
}
