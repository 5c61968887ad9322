/*
 * Decodes WebP bytes through the native webpdecoder library into a managed pixel array and turns
 * that array into a Unity texture. The constructor first reads the bitstream features, then
 * decodes the whole image as RGBA when it has alpha and as RGB otherwise, keeping the features and
 * the pixel array side by side. Merge decodes a further WebP patch straight into a region of that
 * array. Convert copies the array into a new Texture2D whose format matches the chosen byte
 * layout. The static helpers can also be called on their own to query the size or decode into a
 * fresh buffer.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Bravonex.Lib
{
  public class WebPDecoder
  {
    /// <summary>
    /// Passed to the Internal native entry points so the library can check the struct layouts below
    /// against the ones it expects.
    /// </summary>
    private const int WEBP_DECODER_ABI_VERSION = 0x0203;

    //--------------------------------------------
    // WebPDecoder C-Bridge
    //--------------------------------------------
    private enum WEBP_CSP_MODE{
      MODE_RGB = 0, MODE_RGBA = 1,
      MODE_BGR = 2, MODE_BGRA = 3,
      MODE_ARGB = 4, MODE_RGBA_4444 = 5,
      MODE_RGB_565 = 6,
      MODE_rgbA = 7, MODE_bgrA = 8, MODE_Argb = 9, MODE_rgbA_4444 = 10,
      MODE_YUV = 11, MODE_YUVA = 12,
      MODE_LAST = 13
    };

    private const int VP8_STATUS_OK = 0;
    /// <summary>
    /// Explicit offsets mirror the native struct byte for byte, and the two trailing pad fields
    /// bring its size to 40 bytes, which is why the config places its output field at offset 40.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    private struct WebPBitstreamFeatures{
      [FieldOffset( 0)] public int width;
      [FieldOffset( 4)] public int height;
      [FieldOffset( 8)] public int has_alpha;
      [FieldOffset(12)] public int has_animation;
      [FieldOffset(16)] public int format;
      [FieldOffset(20)] public int no_incremental_decoding;
      [FieldOffset(24)] public int rotate;
      [FieldOffset(28)] public int uv_sampling;
      [FieldOffset(32)] public uint pad0;
      [FieldOffset(36)] public uint pad1;
    }

    [StructLayout(LayoutKind.Explicit)]
    private struct WebPDecBuffer{
      [FieldOffset( 0)] public WEBP_CSP_MODE colorspace;
      [FieldOffset( 4)] public int width;
      [FieldOffset( 8)] public int height;
      [FieldOffset(12)] public int is_external_memory;
    }

    [StructLayout(LayoutKind.Explicit)]
    private struct WebPDecoderConfig{
      [FieldOffset( 0)] public WebPBitstreamFeatures input;
      [FieldOffset(40)] public WebPDecBuffer output;
      [FieldOffset(56)] public WebPDecoderOptions options;
    }

    [StructLayout(LayoutKind.Explicit)]
    private struct WebPDecoderOptions{
      [FieldOffset( 0)] public int bypass_filtering;
      [FieldOffset( 4)] public int no_fancy_upsampling;
      [FieldOffset( 8)] public int use_cropping;
      [FieldOffset(12)] public int crop_left;
      [FieldOffset(16)] public int crop_top;
      [FieldOffset(20)] public int crop_width;
      [FieldOffset(24)] public int crop_height;
      [FieldOffset(28)] public int use_scaling;
      [FieldOffset(32)] public int scaled_width;
      [FieldOffset(36)] public int scaled_height;
      [FieldOffset(40)] public int use_threads;
      [FieldOffset(44)] public int dithering_strength;
      [FieldOffset(48)] public int force_rotation;
      [FieldOffset(52)] public int no_enhancement;

      [FieldOffset(56)] public uint pad0;
      [FieldOffset(60)] public uint pad1;
      [FieldOffset(64)] public uint pad2;
      [FieldOffset(68)] public uint pad3;
    }

    [DllImport("webpdecoder")]
    private static extern int WebPInitDecoderConfigInternal(
        out WebPDecoderConfig config, int abi_version);

    [DllImport("webpdecoder")]
    private static extern int WebPGetFeaturesInternal(
        byte[] data, uint data_size, out WebPBitstreamFeatures features, int abi_version);

    [DllImport("webpdecoder")]
    private static extern int WebPDecode(
        byte[] data, uint data_size, ref WebPDecoderConfig config);

    [DllImport("webpdecoder")]
    private static extern void WebPFreeDecBuffer(ref WebPDecBuffer output);

    //--------------------------------------------
    // Get Image Features
    //--------------------------------------------
    [DllImport ("webpdecoder")]
    private static extern int WebPGetInfo(byte [] data, uint data_size, out int width, out int height);

    [DllImport("webpdecoder")]
    private static extern IntPtr WebPDecodeRGBA(
        byte[] data, uint data_size, out int width, out int height);

    [DllImport("webpdecoder")]
    private static extern IntPtr WebPDecodeRGBAInto(
        byte[] data, uint data_size, byte [] output_buffer, uint output_buffer_size, int
        output_stride);

    /// <summary>
    /// These IntPtr overloads share their native entry point with the byte[] versions; Merge uses
    /// them to write into the middle of a pinned array instead of at its start.
    /// </summary>
    [DllImport("webpdecoder", EntryPoint = "WebPDecodeRGBAInto")]
    private static extern IntPtr WebPDecodeRGBAInto(
        byte[] data, uint data_size, IntPtr output_buffer, uint output_buffer_size, int
        output_stride);

    [DllImport("webpdecoder", EntryPoint = "WebPDecodeRGBInto")]
    private static extern IntPtr WebPDecodeRGBInto(
        byte[] data, uint data_size, byte [] output_buffer, uint output_buffer_size, int
        output_stride);

    [DllImport("webpdecoder", EntryPoint = "WebPDecodeRGBInto")]
    private static extern IntPtr WebPDecodeRGBInto(
        byte[] data, uint data_size, IntPtr output_buffer, uint output_buffer_size, int
        output_stride);

    //--------------------------------------
    // Get Image Informations
    //--------------------------------------
    public static void WebPGetInfo(byte [] data, out int width, out int height){
      // The native call returns zero when the header cannot be read, so width and height can be
      // relied on only when no exception is thrown.
      int result = WebPGetInfo(data, (uint)data.Length, out width, out height);
      if(result == 0)
      {
        throw new WebPDecodeException("Decode error on getting info.");
      }
    }

    private static void WebPGetFeatures(byte[] data, out WebPBitstreamFeatures features)
    {
      int result = WebPGetFeaturesInternal(data, (uint) data.Length, out features, WEBP_DECODER_ABI_VERSION);
      if (result != VP8_STATUS_OK){
        throw new WebPDecodeException("Decode error on getting features.");
      }
    }

    //--------------------------------------
    // Decode The Image Into Allocated Memory
    //--------------------------------------
    public static byte [] WebPDecodeRGBInto(byte [] data, int width, int height) {
      // Rows are packed with no padding and the stride is width * 3, so a 4x2 image needs 24 bytes
      // with 12 per row. The native call returns a null pointer on failure, which is checked
      // through ToInt64.
      byte [] output = new byte[width * height * 3];
      var result = WebPDecodeRGBInto(data, (uint)data.Length, output, (uint)output.Length, width * 3).ToInt64();
      if(result == 0){
        throw new WebPDecodeException("Decode error.");
      }
      return output;
    }

    public static byte [] WebPDecodeRGBAInto(byte [] data, int width, int height) {
      // Same as the RGB version but with 4 bytes per pixel: a 4x2 image gives 32 bytes with a
      // stride of 16.
      byte [] output = new byte[width * height * 4];
      var result = WebPDecodeRGBAInto(data, (uint)data.Length, output, (uint)output.Length, width * 4).ToInt64();
      if(result == 0){
        throw new WebPDecodeException("Decode error.");
      }
      return output;
    }

    private byte [] image;
    private WebPBitstreamFeatures features;

    /// <summary>
    /// Features must be read before decoding because they decide both the pixel layout and the
    /// buffer size; Merge and Convert rely on image and features staying consistent.
    /// </summary>
    public WebPDecoder(byte [] data){
      WebPGetFeatures(data, out features);
      if(HasAlpha){
        image = WebPDecodeRGBAInto(data, features.width, features.height);
      } else {
        image = WebPDecodeRGBInto(data, features.width, features.height);
      }
    }

    public bool HasAlpha {
      get {
        return features.has_alpha != 0;
      }
    }

    /// <summary>
    /// Bytes per pixel in image, matching the layout chosen in the constructor.
    /// </summary>
    private int ColorBytes {
      get {
        if(HasAlpha){
          return 4;
        } else {
          return 3;
        }
      }
    }

    public void Merge(byte[] data, int offsetx, int offsety){
      WebPBitstreamFeatures features;
      WebPGetFeatures(data, out features);
      // Rejects negative offsets, empty patches and patches that reach past the image edges; the
      // long casts stop offset plus size from overflowing int before the comparison is made.
      if(offsetx < 0 || offsety < 0
          || features.width <= 0 || features.height <= 0
          || (long)offsetx + features.width > this.features.width
          || (long)offsety + features.height > this.features.height){
        throw new WebPDecodeException("Patch does not fit into the image.");
      }
      // Turns offsety into a row counted from the opposite edge of the image: with image height
      // 100, patch height 20 and offsety 10, writing starts at row 70.
      offsety = this.features.height - features.height - offsety;
      // Pinning keeps the garbage collector from moving image while native code writes through the
      // raw pointer, and the finally block releases the pin even when decoding throws.
      GCHandle handle = GCHandle.Alloc(image, GCHandleType.Pinned);
      try {
        // Byte address of the patch's first pixel: in an RGBA image 100 pixels wide, offsetx 10
        // and row 70 give (10 + 7000) * 4 = 28040.
        IntPtr ptr = Marshal.UnsafeAddrOfPinnedArrayElement(image, (offsetx + offsety * this.features.width) * ColorBytes);
        IntPtr result;
        if(HasAlpha){
          // Passing the full image row width as the stride puts each patch row into its own image
          // row, and the size passed covers patch-height full rows starting at ptr.
          result = WebPDecodeRGBAInto(
            data, (uint)data.Length,
            ptr, (uint)(this.features.width * features.height * ColorBytes),
            this.features.width * ColorBytes);
        } else {
          result = WebPDecodeRGBInto(
            data, (uint)data.Length,
            ptr, (uint)(this.features.width * features.height * ColorBytes),
            this.features.width * ColorBytes);
        }
        if(result.ToInt64() == 0){
          throw new WebPDecodeException("Decode error.");
        }
      } finally {
        handle.Free();
      }
    }

    /// <summary>
    /// The texture format follows HasAlpha so that the row size of image matches what
    /// LoadRawTextureData expects; Apply then uploads the pixels.
    /// </summary>
    public Texture2D Convert(){
      Texture2D texture;
      if(HasAlpha){
        texture = new Texture2D(features.width, features.height, TextureFormat.RGBA32, false);
      } else {
        texture = new Texture2D(features.width, features.height, TextureFormat.RGB24, false);
      }
      texture.LoadRawTextureData(image);
      texture.Apply();
      return texture;
    }
  }
}
