/*
 * Type of the callback passed to PictureUrlLoader.LoadPicture, called before onPictureLoaded.
 */
using UnityEngine;

public delegate void PictureLoaded(Texture2D picture);
