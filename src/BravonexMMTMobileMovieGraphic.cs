/// <summary>
/// The graphic of a movie played by the movie texture plug-in on a plane; the plane's renderer
/// gives the drawing order.
/// </summary>
public class BravonexMMTMobileMovieGraphic : BravonexGraphic {
}
