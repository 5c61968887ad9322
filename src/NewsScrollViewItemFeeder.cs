/*
 * Fills a scroll list with news entries once NovelAPI's start data is cached, setting each item's
 * title, body, localized date, icon and optional link.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LanmeTia.Json;
using LanmeTia.Networking;

public class NewsScrollViewItemFeeder : ScrollItemFeeder<News>
{
    System.DateTime UnixEpoch = new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

    IEnumerator Start()
    {
        // Waits one frame per pass until NovelAPI.CachedDataStart is set; the loop has no time
        // limit.
        while (NovelAPI.CachedDataStart == null)
        {
            yield return 0;
        }

        foreach (var news in NovelAPI.CachedDataStart.news) {
            AddItem(news);
        }

    }

    protected override void InitPrefab(GameObject target, News item)
    {
        // published counts seconds since the Unix epoch in UTC, so a value of 86400 gives
        // 1970-01-02 00:00 UTC.
        DateTime date = UnixEpoch.AddSeconds(item.published);

        StartCoroutine(SetIcon(target, item.icon_link));
        SetString(target, "Title", item.name);
        SetString(target, "Body", item.message);
        SetString(target, "Date", date.ToString(Language.Current.LocalizedText("dateformat")));

        GameObject newFlag = target.transform.FindChild("New").gameObject;
        // The UTC publish time is subtracted from the UTC time now for the one-week "New" flag.
        TimeSpan diff = DateTime.UtcNow - date;
        // An item published three days ago shows the New flag; one published eight days ago does
        // not.
        newFlag.SetActive(diff.TotalDays < 7);

        if (!string.IsNullOrEmpty(item.link))
        {
            // The link is copied into a local so that each listener opens its own item's URL.
            string url = item.link;
            target.GetComponent<Button>().onClick.AddListener(() => {
                Application.OpenURL(url);
            });
        }
    }
    
    private IEnumerator SetIcon(GameObject target, string link)
    {
        var www = new WWW(link);
        yield return www;
        SetTexture(target, "Image", www.texture);
        www.Dispose();
    }

    private void AOTDummy()
    {
        var list = new System.Collections.Generic.List<News>();
    }
}
