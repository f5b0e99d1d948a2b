/*
 * Describes an object tile by its image path, size and type, with default JSON data and an
 * alignment flag.
 */
using System;
using Franca;

namespace SuperBernieWorld.Maps {
	public class ObjectTile {
		public readonly string Image;
		public readonly int Width;
		public readonly int Height;
		public readonly string Type;

		public JsonValue DefaultData;
		public bool IsAligned;

		public ObjectTile(string image, int width, int height, string type = null) {
			this.Image = image;
			this.Width = width;
			this.Height = height;
			// With no type given, the normalized image file name without its extension becomes the
			// type.
			this.Type = type ?? Platform.GetFileNameWithoutExtension(Platform.NormalizePath(image));
		}
	}
}
