/*
 * Contract for asking for a song with RequestSong, reading Response, and calling ClearRequest.
 */
namespace Curling09
{
    public interface ISongProvider
    {
        void RequestSong();
        SongInfo Response { get; }
        void ClearRequest();
    }
}
