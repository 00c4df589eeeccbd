/*
 * Shares downloaded Facebook pictures by id with reference counting. The first request for an id
 * starts a download; each request adds a user and is called back at once if the texture is here,
 * or queued until it arrives. Release takes a user away and, at zero, drops the entry, destroys
 * the texture and raises ImageReleased_Event. A failed download drops the entry, so the next
 * request starts again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Downloads Facebook profile pictures once and shares them among everyone showing them; a
/// picture goes when its last user releases it, announced by ImageReleased_Event.
/// </summary>
public class FacebookImageCacher : MonoSingleton<FacebookImageCacher>
{
    [SerializeField] private Texture2D m_defaultFBImage;

    private class CachedImage
    {
        public Texture2D Texture;
        public int Users;
        /// <summary>
        /// Callbacks waiting for the download, called in request order once the texture arrives.
        /// </summary>
        public List<Action<string, Texture2D>> Waiting = new List<Action<string, Texture2D>>();
    }

    private Dictionary<string, CachedImage> m_images = new Dictionary<string, CachedImage>();

    public static event Action<string> ImageReleased_Event;

    public Texture2D DefaultFBImage { get { return m_defaultFBImage; } }

    /// <summary>
    /// Calls back with the picture, at once if it is already here, else once downloaded.
    /// </summary>
    public static void RequestImage(string fbId, string url, Action<string, Texture2D> callback)
    {
        Instance.Request(fbId, url, callback);
    }

    public static void ReleaseImage(string fbId)
    {
        Instance.Release(fbId);
    }

    private void Request(string fbId, string url, Action<string, Texture2D> callback)
    {
        CachedImage image;
        if (!m_images.TryGetValue(fbId, out image))
        {
            image = new CachedImage();
            m_images[fbId] = image;
            StartCoroutine(Download(fbId, url, image));
        }
        // Users counts requests, so each RequestImage needs its own ReleaseImage before the
        // picture is freed.
        image.Users++;
        if (image.Texture != null)
        {
            // Called synchronously inside Request when the texture is already cached, before
            // RequestImage returns.
            callback(fbId, image.Texture);
        }
        else
        {
            image.Waiting.Add(callback);
        }
    }

    private IEnumerator Download(string fbId, string url, CachedImage image)
    {
        WWW www = new WWW(url);
        yield return www;
        // With no users left the texture is not kept, so nobody holds a picture that nothing will
        // release.
        if (!string.IsNullOrEmpty(www.error) || image.Users == 0)
        {
            m_images.Remove(fbId);
            yield break;
        }
        image.Texture = www.texture;
        for (int i = 0; i < image.Waiting.Count; ++i)
        {
            image.Waiting[i](fbId, image.Texture);
        }
        image.Waiting.Clear();
    }

    private void Release(string fbId)
    {
        CachedImage image;
        if (!m_images.TryGetValue(fbId, out image))
        {
            return;
        }
        // Ids never requested are ignored above; a known id loses one user per call.
        image.Users--;
        if (image.Users > 0)
        {
            return;
        }
        m_images.Remove(fbId);
        if (image.Texture != null)
        {
            Destroy(image.Texture);
        }
        if (ImageReleased_Event != null)
        {
            ImageReleased_Event(fbId);
        }
    }
}
