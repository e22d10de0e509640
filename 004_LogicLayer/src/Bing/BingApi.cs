/*
 * Runs an image search against the Bing Search endpoint and turns each returned image into a
 * CloudImageInfo. Callers use the single object from Instance, and SearchImages builds a new
 * container with credentials on every call, so no search state carries between calls.
 */
using System;
using System.Collections.Generic;
using System.Net;
using LogicLayer.MyCloud;

namespace Bing
{
    public class BingApi
    {
        private static BingApi _Instance;

        public static BingApi Instance
        {
            get
            {
                // Created on first access; later reads return the same object.
                if (_Instance == null)
                {
                    _Instance = new BingApi();
                }

                return _Instance;
            }
        }

        /// <summary>
        /// Private so Instance is the only way to get an object.
        /// </summary>
        private BingApi()
        {

        }

        public List<CloudImageInfo> SearchImages(string query)
        {
            var bingContainer = new BingSearchContainer(new Uri("https://api.datamarket.azure.com/Bing/Search"));

            string accountKey = "YOUR_ACCOUNT_KEY";

            // The same key is used as both user name and password.
            bingContainer.Credentials = new NetworkCredential(accountKey, accountKey);

            // Besides the query, only "Strict" and "Size:Medium" are passed; the other options
            // stay null.
            var result = bingContainer.Image(
                query,
                null,
                null,
                "Strict",
                null,
                null,
                "Size:Medium"
                ).Execute();

            var imagesResult = new List<CloudImageInfo>();

            foreach (var image in result)
            {
                // Sizes are stored as strings. The thumbnail gets its own CloudImageInfo with only
                // Url, Height and Width set.
                var cloudImageInfo = new CloudImageInfo();
                cloudImageInfo.Height = image.Height.ToString();
                cloudImageInfo.Width = image.Width.ToString();
                cloudImageInfo.Url = image.MediaUrl;
                cloudImageInfo.Title = image.Title;
                cloudImageInfo.Thumbnail = new CloudImageInfo();
                cloudImageInfo.Thumbnail.Url = image.Thumbnail.MediaUrl;
                cloudImageInfo.Thumbnail.Height = image.Thumbnail.Height.ToString();
                cloudImageInfo.Thumbnail.Width = image.Thumbnail.Width.ToString();

                imagesResult.Add(cloudImageInfo);
            }

            // Empty when the search yields no images.
            return imagesResult;
        }
    }
}
