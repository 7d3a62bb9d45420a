/*
 * Turns a string into a Code 128 barcode texture. ZXing encodes the string into a bit matrix of
 * the requested size. Each set module then becomes a black pixel, and every other module a white
 * one.
 */
using UnityEngine;
using UnityEngine.UI;
using ZXing;
using ZXing.Common;


[RequireComponent(typeof(RawImage))]
public class BarcodeGenerator : MonoBehaviour
{
    public Texture2D GenerateBarcode(string data, int width, int height)
    {
        BarcodeFormat format = BarcodeFormat.CODE_128; // Choose the barcode format here

        BitMatrix bitMatrix = new MultiFormatWriter().encode(data, format, width, height);
        Color[] pixels = new Color[bitMatrix.Width * bitMatrix.Height];

        int index = 0;
        // The pixels are filled row by row, matching the row-major order SetPixels expects for a
        // texture the size of the matrix.
        for (int y = 0; y < bitMatrix.Height; y++)
        {
            for (int x = 0; x < bitMatrix.Width; x++)
            {
                pixels[index++] = bitMatrix[x, y] ? Color.black : Color.white;
            }
        }

        Texture2D texture = new Texture2D(bitMatrix.Width, bitMatrix.Height);
        texture.SetPixels(pixels);
        texture.Apply();

        return texture;
    }
}
