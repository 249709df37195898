using System;
using System.Linq;
using UnityEngine;

public static class Texture2DExtensions
{
    public enum Rotation
    {
        Left,
        Right,
        HalfCircle
    }

    /// <summary>
    /// Rotates in place; Left and Right swap width and height. HalfCircle just reverses the pixel
    /// order; Right is the Left order reversed.
    /// </summary>
    public static void Rotate(this Texture2D texture, Rotation rotation)
    {
        var originalPixels = texture.GetPixels32();
        // For each column index, this yields that column's pixels from the top row down.
        var rotatedPixels = rotation == Rotation.HalfCircle ? originalPixels.Reverse() : Enumerable.Repeat(Enumerable.Range(0, texture.height)
            .Select(i => i * texture.width).Reverse().ToArray(), texture.width).SelectMany((frpi, rowIndex) => frpi.Select(i => originalPixels[i + rowIndex]));

        if (rotation == Rotation.Right)
            rotatedPixels = rotatedPixels.Reverse();

        var pixels = rotatedPixels.ToArray();
        if (rotation != Rotation.HalfCircle)
            texture.Reinitialize(texture.height, texture.width);
        texture.SetPixels32(pixels);
        texture.Apply();
    }
}
