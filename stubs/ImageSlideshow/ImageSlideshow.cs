// Stand-in for the ad banner ImageSlideshow, whose images and links come from the update server, called
// members only. AddImage keeps each image address with its link; HasImages tells whether any was
// added. No image is fetched or shown: the ad server cannot be had.

using System.Collections.Generic;
using System.Windows.Controls;

public class ImageSlideshow : ContentControl
{
    private readonly List<KeyValuePair<string, string>> images = new List<KeyValuePair<string, string>>();

    public void AddImage(string url, string link)
    {
        images.Add(new KeyValuePair<string, string>(url, link));
    }

    public bool HasImages()
    {
        return images.Count != 0;
    }
}
