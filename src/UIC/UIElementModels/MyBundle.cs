/*
 * State bundle whose base version keeps nothing: every Put discards its value and every Get
 * returns the given default. Models read and write saved values through it, and derived bundles
 * can override these methods to store data.
 */
namespace UIC.UIElementModels
{
    public class MyBundle
    {
        public virtual void PutString(string name, string value)
        {
        }
        public virtual string GetString(string name, string defValue)
        {
            return defValue;
        }
        public virtual void PutBoolean(string name, bool value)
        {
        }
        public virtual bool GetBoolean(string name, bool defValue)
        {
            return defValue;
        }
        public virtual void PutInt(string name, int value)
        {
        }
        public virtual int GetInt(string name, int defValue)
        {
            return defValue;
        }
    }

}
