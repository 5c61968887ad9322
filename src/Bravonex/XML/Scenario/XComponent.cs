namespace Bravonex.XML.Scenario {
    /// <summary>
    /// Content that can stand both on its own in a script and inside a word.
    /// </summary>
    public interface XComponent : XContent, XWordComponent {
    }
}
