/*
 * Checks two small loaders in isolation: TGALoader, which turns uncompressed TGA bytes into a
 * texture, and LocalPrefs, which reads and writes prefs.txt under Application.persistentDataPath.
 * The assembly attribute turns off parallel test runs for every file here. That matters because
 * the tests share statics such as Play.Objects, Application.persistentDataPath and the LocalPrefs
 * dictionary.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TgaTests
{
    /// <summary>
    /// Builds a minimal TGA in memory. The 18-byte header holds image type 2 (uncompressed
    /// true-colour) at byte 2, and the low bytes of width, height and bit depth at bytes 12, 14 and
    /// 16; the raw pixels follow. Sizes must stay under 256, since only one byte of each is
    /// written.
    /// </summary>
    static byte[] Tga(int depth, int width, int height, params byte[] pixels)
    {
        byte[] header = new byte[18];
        header[2] = 2;
        header[12] = (byte)width;
        header[14] = (byte)height;
        header[16] = (byte)depth;
        byte[] data = new byte[18 + pixels.Length];
        header.CopyTo(data, 0);
        pixels.CopyTo(data, 18);
        return data;
    }

    [Fact]
    public void Reads24And32BitImagesWithRowsFlipped()
    {
        // Two rows of one pixel, stored as B, G, R: the file's first row becomes the texture's top row.
        Texture2D tex = TGALoader.LoadTGA(new MemoryStream(Tga(24, 1, 2, 10, 20, 30, 40, 50, 60)));
        Assert.Equal(new Color32(30, 20, 10, 255).ToString(), ((Color32)tex.GetPixel(0, 1)).ToString());
        Assert.Equal(new Color32(60, 50, 40, 255).ToString(), ((Color32)tex.GetPixel(0, 0)).ToString());

        // The second pixel's bytes 5 6 7 8 are B, G, R, A, so it reads as (7, 6, 5, 8).
        Texture2D tex32 = TGALoader.LoadTGA(new MemoryStream(Tga(32, 2, 1, 1, 2, 3, 4, 5, 6, 7, 8)));
        Assert.Equal(2, tex32.width);
        Assert.Equal(new Color32(7, 6, 5, 8).ToString(), ((Color32)tex32.GetPixel(1, 0)).ToString());
    }

    [Fact]
    public void RefusesOtherDepthsAndShortData()
    {
        Exception depth = Assert.Throws<Exception>(() => TGALoader.LoadTGA(new MemoryStream(Tga(16, 1, 1, 0, 0))));
        Assert.Contains("24 bit depth", depth.Message);
        // A 2x2 24-bit image needs 12 pixel bytes, but only 3 are given.
        Exception shortData = Assert.Throws<Exception>(() => TGALoader.LoadTGA(new MemoryStream(Tga(24, 2, 2, 1, 2, 3))));
        Assert.Contains("invalid dimensions", shortData.Message);
    }
}

public class LocalPrefsTests
{
    /// <summary>
    /// Gives each call its own empty temp folder as persistentDataPath and writes prefs.txt there
    /// when file is not null. It then clears the static prefsDic by reflection and adds a new
    /// LocalPrefs component, which the tests expect to read the file.
    /// </summary>
    static string Load(string file)
    {
        string dir = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        if (file != null)
            File.WriteAllText(Path.Combine(dir, "prefs.txt"), file);
        Application.persistentDataPath = dir;
        // A new process starts with no values in memory.
        ((System.Collections.IDictionary)typeof(LocalPrefs).GetField("prefsDic", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
        new GameObject("LocalPrefs").AddComponent<LocalPrefs>();
        return dir;
    }

    [Fact]
    public void SavedValuesAreReadBackByANewLoad()
    {
        string dir = Load(null);
        Assert.False(LocalPrefs.HasKey("fullscreen"));
        LocalPrefs.SetInt("fullscreen", 1);
        LocalPrefs.SetInt("fullscreen", 0);
        LocalPrefs.save();
        // Only the last value set for a key is written, as one "key value" line per key.
        Assert.Equal("fullscreen 0\n", File.ReadAllText(Path.Combine(dir, "prefs.txt")));

        Load("fullscreen 0\nopenTime 12\n");
        Assert.True(LocalPrefs.HasKey("fullscreen"));
        // A stored 0 wins over the default 5.
        Assert.Equal(0, LocalPrefs.GetInt("fullscreen", 5));
        Assert.Equal(12, LocalPrefs.GetInt("openTime"));
    }

    [Fact]
    public void GetIntGivesTheDefaultForAMissingOrBadValue()
    {
        Load("bad x\n");
        // A value that is not an integer falls back to the given default, just as a missing key
        // does.
        Assert.Equal(7, LocalPrefs.GetInt("bad", 7));
        Assert.Equal(3, LocalPrefs.GetInt("missing", 3));
    }
}
