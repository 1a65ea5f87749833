/*
 * Owner callback that lets a key-binding item clear other bindings that conflict with a given
 * action, key and string.
 */
using UIC.Actions;

namespace UIC.UIElementModels
{
    public interface IBindKeyItemModelOwner
    {
        void ClearForConflicts (BaseAction ac, MyKeycode key, string rc);
    }
}
