/*
 * Cover image view whose methods carry the IVodCollectionModelView_ prefix. It sets an image from
 * a file name and a byte array and switches a left margin.
 */
namespace UIC.UIElementModels
{
    public interface ICoverImageView
    {
        void IVodCollectionModelView_AfterInitPanel ();
        void IVodCollectionModelView_SetImage (string fname, byte [] streamImage);
        void IVodCollectionModelView_EnableLeftMardin (bool en);
    }
}
