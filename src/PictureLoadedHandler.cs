/*
 * Type of PictureUrlLoader.onPictureLoaded; url is also the texture's name.
 */
using UnityEngine;

public delegate void PictureLoadedHandler(Texture2D picture, string url);
