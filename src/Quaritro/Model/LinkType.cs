/*
 * How a link is followed: scene, webview, browser, popup or close.
 */
using UnityEngine;

namespace Quaritro.Model
{
    public enum LinkType
    {
        scene = 0,
        webview = 1,
        browser = 2,
        popup = 3,
        close = 4,
    }
}
