/*
 * Fetches the banner list for a zone and passes the valid entries to a BannerStorage.
 * StartDownload sets up the picture cache and builds the zone URL. It then runs Download on the
 * singleton, which waits for a network and makes one request. The reply is parsed into BannerInfo
 * objects, and any item that throws or fails IsValid is dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace NormeNo
{
    class BannerMetadataDownloader
    {
        const string UrlTemplate = "http://banner.bannernet.example/www/delivery/jzbl.php?zoneid={0}";

        public static void StartDownload(string zoneId, BannerStorage storage)
        {
            // The cache is set up before the zone id is checked, so it is ready even when no
            // download starts.
            PictureCache.Init();

            if (string.IsNullOrEmpty(zoneId))
            {
                Debug.LogError("ZoneId is not provided!");
                return;
            }

            var requestUrl = string.Format(UrlTemplate, zoneId);
            NormeNoMain.Instance.StartCoroutine(Download(requestUrl, storage));
        }

        static IEnumerator Download(string url, BannerStorage storage)
        {
            // Checks the network every 30 seconds until it is reachable, then makes one request. A
            // failed request is not retried.
            while (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.Log("Internet is not reachable");
                yield return new WaitForSeconds(30);
            }

            Debug.Log("Getting banners info from url: " + url);
            var wwwJson = new WWW(url);
            yield return wwwJson;

            if (!string.IsNullOrEmpty(wwwJson.error))
            {
                Debug.LogWarning("Can't get banner data: " + wwwJson.error);
                yield break;
            }

            Debug.Log("Banner data downloaded: " + wwwJson.text);
            var banners = ParseBannerInfos(wwwJson.text);

            storage.PutBannerMetadata(banners);
        }

        static IEnumerable<BannerInfo> ParseBannerInfos(string text)
        {
           
            List<BannerInfo> bannerInfos = new List<BannerInfo>();

            Dictionary<string, object>[] jsonBanners;
            try
            {
                jsonBanners = JsonConvert.DeserializeObject<Dictionary<string, object>[]>(text);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Can't get banner info from json :" + e.ToString());
                // If the whole reply cannot be parsed as a JSON array of objects, the method
                // returns null instead of a list.
                return null;
            }
            

            // Each item is parsed inside its own try, so one broken entry costs only that entry. A
            // missing "bid" key, for example, is logged and the rest are still added.
            foreach (var jsonBanner in jsonBanners)
            {
                try
                {
                    BannerInfo bannerInfo = new BannerInfo(jsonBanner);
                    if (!bannerInfo.IsValid())
                    {
                        Debug.LogWarning("Banner " + bannerInfo.Id + " in not valid");
                        continue;
                    }

                    bannerInfos.Add(bannerInfo);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Invalid banner item: " + e);
                }
            
            }
            return bannerInfos;
        }
    }
}
