// Stand-in for the maker's services (not rebuilt): store review, in-app lock, cross-promotion icons and their
// ad service, the rate view's close button and the UI views they open. No purchase or review is ever made here.
using System.Collections.Generic;
using System.Linq;
using Beldero.Utils;
using UnityEngine;

/// <summary>The store's review service: it refuses unless a test's own call allows it.</summary>
public static class ReviewRequestProxy
{
    static bool allowed;
    public static bool CanRequestReview() => allowed;
    public static void AllowForTest(bool allow) => allowed = allow;
}

public class ReviewButton : MonoBehaviour { }

namespace MTK.Services
{
    /// <summary>A UI view of the toolkit: opening it broadcasts BeforeCreateUIView, the user closing it AfterCloseUIView.</summary>
    public static class UIViews
    {
        public static float closeAfter = 2f;
        public static void Open(MonoBehaviour host, MageAppUIViewMode mode)
        {
            Debug.Log("UIView opened: " + mode);
            Messenger.Broadcast("MageAppUIViewEvent.BeforeCreateUIView", mode);
            host.StartCoroutine(MgCoroutineHelper.WaitThenCallback(closeAfter, () =>
            {
                Debug.Log("UIView closed: " + mode);
                Messenger.Broadcast("MageAppUIViewEvent.AfterCloseUIView", mode);
            }));
        }
    }
}

/// <summary>The lock of a character sold in the app: a tap opens the in-app view, whose store answers unpaid.</summary>
public class IAPUILinkedLock : ButtonWidget
{
    protected override void DoTouch() => MTK.Services.UIViews.Open(this, MageAppUIViewMode.InAppView);
}

/// <summary>The close button of the rate view: closes it and tells GameController.</summary>
public class RateViewCloseButton : ButtonWidget
{
    protected override void DoTouch()
    {
        // The view is the button's parent; it may sit under UIContainer, which stays.
        Destroy(transform.parent.gameObject);
        Messenger.Broadcast("Rate_App_Close");
    }
}

namespace MTK.Services.CrossPromotion
{
    /// <summary>A promo icon's button: opens the cross-promotion view unless a swipe locked promo touches.</summary>
    public class OpenUIViewPromo : ButtonWidget
    {
        public static bool lockPromoTouches;
        protected override bool DoBreakTouch() => lockPromoTouches;
        protected override void DoTouch() => MTK.Services.UIViews.Open(this, MageAppUIViewMode.CrossPromotionView);
    }

    /// <summary>A copy of a promo icon that the ad service served.</summary>
    public class PromoIconCopy : MonoBehaviour
    {
        public void SetParent(Transform parent, Vector3 localPosition, Vector3 localScale)
        {
            transform.SetParent(parent, false);
            transform.localPosition = localPosition;
            transform.localScale = localScale;
        }
        public void SetScale(Vector3 scale, bool animated) => transform.localScale = scale;
        public void DestroyThisCopy()
        {
            GlobalSingletonBehaviour<CrossManager>.instance.active.Remove(this);
            Destroy(gameObject);
        }
    }

    /// <summary>The ad service: serves copies of the promo icons the scene holds (the children of "PromoIcons").</summary>
    public class CrossManager : MonoBehaviour
    {
        internal readonly List<PromoIconCopy> active = new List<PromoIconCopy>();
        bool languageChanged;

        public List<PromoIconCopy> GetIconCopiesForCurrentLanguage()
        {
            var copies = new List<PromoIconCopy>();
            if (languageChanged) return copies;
            GameObject icons = Engine.Roots.Select(r => r.name == "PromoIcons" ? r : r.FindChild("PromoIcons")).FirstOrDefault(g => g != null);
            if (icons == null) return copies;
            foreach (Transform template in icons.transform)
            {
                PromoIconCopy copy = Instantiate(template.gameObject).GetComponent<PromoIconCopy>();
                copy.name = template.name;
                copy.gameObject.SetActive(true);
                copies.Add(copy);
            }
            active.AddRange(copies);
            return copies;
        }

        public void RemoveAllActiveIcons()
        {
            foreach (var icon in active.ToList()) if (icon) icon.DestroyThisCopy();
            active.Clear();
        }

        /// <summary>Icons for the new language load later; until then none are served.</summary>
        public void ChangedLanguage() => languageChanged = true;
    }
}

namespace VoxelBusters.NativePlugins
{
    internal class NativePluginsNamespace { }
}
