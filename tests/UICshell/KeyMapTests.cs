using System.Collections.Generic;
using UIC.Actions;
using Xunit;

namespace Tests.UICshell
{
    public class KeyMapTests
    {
        [Fact]
        public void AlternativeKeysMapToMainOnesUnlessBound()
        {
            MyKeycodes.UpdateBindedList(new List<MyKeycode>());
            Assert.Equal(MyKeycode.Back, MyKeycodes.Update2(MyKeycode.Escape));
            Assert.Equal(MyKeycode.Enter, MyKeycodes.Update2(MyKeycode.DpadCenter));
            // a key the user bound to an action keeps its own code
            MyKeycodes.UpdateBindedList(new List<MyKeycode> { MyKeycode.Escape });
            Assert.Equal(MyKeycode.Escape, MyKeycodes.Update2(MyKeycode.Escape));
            MyKeycodes.UpdateBindedList(new List<MyKeycode>());
        }

        [Fact]
        public void HotkeyTextShowsModifiersAndKey()
        {
            Assert.Equal("Ctrl+O", MyKeycodes.KeyCode2String(MyKeycode.Ctrl | MyKeycode.O));
            Assert.Equal("7", MyKeycodes.KeyCode2String(MyKeycode.Num7));
            Assert.Equal("", MyKeycodes.KeyCode2String(MyKeycode.Unknown));
            // a modifier alone has no key part, so the learn-key page ignores it
            Assert.Equal((MyKeycode)0, MyKeycode.Ctrl & MyKeycode.NOT_SYSKEY);
        }

        [Fact]
        public void RestOfAProcessedLongPressIsSwallowed()
        {
            UIC.Managers.LongPressManager2.OnLongPressProcess();
            Assert.True(UIC.Managers.LongPressManager2.OnAnyKey(MyKeycode.Enter, true, true));
            Assert.True(UIC.Managers.LongPressManager2.OnAnyKey(MyKeycode.Enter, false, false));
            // the next press is a normal one again
            Assert.False(UIC.Managers.LongPressManager2.OnAnyKey(MyKeycode.Enter, true, false));
        }
    }
}
