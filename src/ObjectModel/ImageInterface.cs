using UnityEngine;
using Bravonex;
using Bravonex.Lib.Asset;
namespace ObjectModel
{
    /// <summary>
    /// Sprite image interface.
    /// Class one image
    /// 
    /// Factoryを保持するためのインターフェイス
    /// この基本は、親->子->孫Factoryへと戻るからServiceLocator経由ではタイプ不一致で不可能
    /// </summary>
    public interface SpriteImageInterface : ImageInterface
    {
        /// <summary>
        /// Typed factory held here because a service locator lookup cannot return this type.
        /// </summary>
        AssetFactory<Sprite> SpriteAsset { get; }
    }

    /// <summary>
    /// Image interface.
    /// Create image controller .
    /// </summary>
    public interface ImageInterface
    {
        /// <summary>
        /// Creates the image controller under the parent object; SetProperty then applies these
        /// values.
        /// </summary>
        IImageController Create(GameObject parent);
        void SetProperty(IImageController image);

        /// <summary>
        /// Key identifies the image; offsets exist in both scaled and pixel units.
        /// </summary>
        string Key { get;}
        Vector2 Offset { get; }
        Vector2 PixelOffset { get; }
        Vector2 Scale { get; }

        /// <summary>
        /// Reserve comes before Load.
        /// </summary>
        void Reserve();
        void Load();
    }
}
