/*
 * A single call that returns a FilmInfo.
 */
namespace VOD
{
    public interface IGetFilmInfo
    {
        FilmInfo FilmInfo_Get();
    }
}
