using System.IO;
using UnityEngine;

// A developer tool: saves the image of each skin whose case or knife set has DOWNLOAD_IMAGES set.
public class SkinDownloader : MonoBehaviour
{
    public void download(string url, string skinId)
    {
        WebQuery.getInstance().downloadSprite(url, (Sprite sprite) =>
        {
            string folder = Path.Combine(Application.persistentDataPath, "skins");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, skinId + ".png"), sprite.texture.EncodeToPNG());
        });
    }
}
