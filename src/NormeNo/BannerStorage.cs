/*
 * Keeps the current banner list and chooses which banner to show next. PutBannerMetadata replaces
 * the list and restores each banner's last-show time from PlayerPrefs. It then downloads any
 * uncached pictures one by one. GetBannerToShow picks the least recently shown banner that has a
 * cached picture. It stamps that banner with the current time and saves the times of every banner
 * in the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace NormeNo
{
    class BannerStorage
    {
        const string ShowCounterKey = "normeno.show_counters";

        /// <summary>
        /// Starts empty, so GetBannerToShow returns null until the metadata arrives.
        /// </summary>
        BannerInfo[] _banners = new BannerInfo[0];
        
        public void PutBannerMetadata(IEnumerable<BannerInfo> bannerMetadata)
        {
            _banners = bannerMetadata.ToArray();
            // Runs after the new array is assigned because it writes into those new objects. Ids
            // with no saved time keep 0, so they count as the oldest.
            LoadTimestamps();
            
            NormeNoMain.Instance.StartCoroutine(DownloadPictures());
        }

        /// <summary>
        /// Downloads run in sequence, and a banner whose file is already cached is skipped. A
        /// failed download is skipped too, and is tried again the next time PutBannerMetadata runs.
        /// </summary>
        IEnumerator DownloadPictures()
        {
            foreach (var bannerInfo in _banners)
            {
                if (PictureCache.GetPathByFilename(bannerInfo.Filename) != null)
                {
                    continue;
                }

                var pictureUrl = bannerInfo.Pic;

                Debug.Log("Downloading banner picture from: " + pictureUrl);
                var wwwPic = new WWW(pictureUrl);
                yield return wwwPic;

                if (!string.IsNullOrEmpty(wwwPic.error))
                {
                    Debug.LogWarning("Can't download picture: " + wwwPic.error);
                    continue;
                }

                if (wwwPic.texture == null)
                {
                    Debug.LogWarning("Picture was downloaded but is null");
                    continue;
                }

                Debug.Log("Picture successfully downloaded");
                PictureCache.PutTextureWithFilename(bannerInfo.Filename, wwwPic.texture);
            }
        }

        public Banner GetBannerToShow()
        {
            var bannerInfo = FindOldestBannerWithPicture();
            if (bannerInfo == null)
            {
                return null;
            }

            // The banner is stamped before it is displayed, so it counts as shown even if showing
            // it later fails.
            bannerInfo.ShowTimestamp = DateTime.Now.ToUnixTimestamp();
            SaveTimestamps();

            return new Banner(bannerInfo);
        }

        BannerInfo FindOldestBannerWithPicture()
        {
            BannerInfo oldestBanner = null;
            foreach (var bannerInfo in _banners)
            {
                if (PictureCache.GetPathByFilename(bannerInfo.Filename) == null)
                {
                    continue;
                }

                // A strict less-than keeps the earlier banner on a tie. With times [0, 0, 500] the
                // first is picked, and once it is stamped the next call picks the second.
                if (oldestBanner == null ||
                    bannerInfo.ShowTimestamp < oldestBanner.ShowTimestamp)
                {
                    oldestBanner = bannerInfo;
                }
            }

            return oldestBanner;
        }

        void SaveTimestamps()
        {
            // Builds a JSON-like object with the ids unquoted, for example ids 7 and 9 with times
            // 100 and 0 give {7:100,9:0}. Only banners in the current list are written.
            var sb = new StringBuilder("{");
            for (var i = 0; i < _banners.Length; i++)
            {
                if (i > 0)
                {
                    sb.Append(",");
                }

                sb.Append(_banners[i].Id).Append(":").Append(_banners[i].ShowTimestamp);
            }

            sb.Append("}");
            PlayerPrefs.SetString(ShowCounterKey, sb.ToString());
            PlayerPrefs.Save();
        }

        void LoadTimestamps()
        {
            var showCountersString = PlayerPrefs.GetString(ShowCounterKey);
            if (string.IsNullOrEmpty(showCountersString))
            {
                return;
            }

            var showCounters = JsonConvert.DeserializeObject<Dictionary<string, string>>(showCountersString);

            foreach (var bannerInfo in _banners)
            {
                if (!showCounters.ContainsKey(bannerInfo.Id))
                {
                    continue;
                }

                try
                {
                    // A value that is not an integer is ignored, and the banner keeps a timestamp
                    // of 0.
                    bannerInfo.ShowTimestamp = int.Parse(showCounters[bannerInfo.Id]);
                }
                catch (Exception)
                {
                    //do nothing
                }
            }
        }
    }
}
