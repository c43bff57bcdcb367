/*
 * Holds the fields of one banner parsed from a JSON dictionary. A missing key makes the
 * constructor throw, and the downloader catches that for each item. IsValid checks that every link
 * has an accepted prefix and that the id is not empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace NormeNo
{
    class BannerInfo
    {
        public BannerInfo(Dictionary<string, object> item)
        {
            Curl = item["curl"].ToString();
            Turl = item["turl"].ToString();
            Pic = item["pic"].ToString();
            Surl = item["surl"].ToString();
            Id = item["bid"].ToString();
        }

        /// <summary>
        /// ShowTimestamp is the time the banner was last shown, in Unix seconds. BannerStorage sets
        /// and saves it, and it starts at 0 for banners that have never been shown.
        /// </summary>
        public string Pic { get; private set; }
        public string Curl { get; private set; }
        public string Turl { get; private set; }
        public string Surl { get; private set; }
        public string Id { get; private set; }
        public long ShowTimestamp { get; set; }
        public string Filename
        {
            get
            {
                return Path.GetFileName(Pic);
            }
        }

        public bool IsValid()
        {
            if (!IsValidUrl(Curl))
            {
                Debug.LogWarning("CURL is not valid");
                return false;
            }

            if (!IsValidUrl(Turl))
            {
                Debug.LogWarning("TURL is not valid");
                return false;
            }

            if (!IsValidUrl(Surl))
            {
                Debug.LogWarning("SURL is not valid");
                return false;
            }

            if (!IsValidUrl(Pic))
            {
                Debug.LogWarning("PIC is not valid");
                return false;
            }

            if (string.IsNullOrEmpty(Id))
            {
                Debug.LogWarning("BannerId is not valid");
                return false;
            }

            return true;
        }

        bool IsValidUrl(string url)
        {
            if (string.IsNullOrEmpty(url) ||
                (!url.StartsWith("http://") && !url.StartsWith("https://") && !url.StartsWith("itms-apps://itunes.apple.com")))
            {
                return false;
            }

            return true;
        }
    }
}
