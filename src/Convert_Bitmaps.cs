/*
 * Runs once at Start and makes a key colour transparent in every .bmp found under
 * Application.dataPath/folder, searching subfolders recursively. Each bitmap is loaded through
 * Resources, and every pixel that exactly matches the key colour gets alpha 0. The result is
 * written as a PNG with a "c" prefix into the Converted subfolder. ForC6 selects which of the two
 * key colours is used.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Convert_Bitmaps : MonoBehaviour
{
    public string folder = "Resources";
    public bool ForC6 = true;

    void Start()
    {
        ConvertImages();
    }

    private void ConvertImages()
    {
        string path = Application.dataPath + "/" + folder + "/";
        var files = GetAllFiles(path);
        ConvertFiles(files, path);
    }

    private void ConvertFiles(List<string> files, string path)
    {
        for (int i = 0; i < files.Count; i++)
        {
            ConvertFile(files[i], path);
        }
    }

    private void ConvertFile(string file, string path)
    {
        int r = file.LastIndexOf('/');
        // before is the file's folder relative to the scanned root and ends in a slash. For
        // example, root .../Resources/ and file .../Resources/Icons/alarm.bmp give Icons/, which
        // serves as the Resources.Load prefix when folder is Resources.
        string before = file.Substring(path.Length, r + 1 - path.Length);
        // Skips bitmaps whose relative folder is exactly Converted/.
        if(before != "Converted/")        
        { 
            // Strips the folder and the four-character .bmp extension, so alarm.bmp gives alarm
            // and is saved as calarm.png.
            string tmpFile = file.Substring(r + 1, file.Length - r - 1 - 4);
            string newName = "c" + tmpFile;
            Texture2D texture = (Texture2D)Resources.Load(before + tmpFile, typeof(Texture2D));

            Texture2D newTexture = new Texture2D(texture.width, texture.height);
            Color32[] textureColors = texture.GetPixels32();
            for (int j = 0; j < textureColors.Length; j++)
            {
                if (ForC6)
                {
                    if (textureColors[j].r == (byte)246 && textureColors[j].g == (byte)250 && textureColors[j].b == (byte)172)
                    {
                        textureColors[j].a = (byte)0;
                    }
                }
                else
                {
                    if (textureColors[j].r == (byte)250 && textureColors[j].g == (byte)250 && textureColors[j].b == (byte)170)
                    {
                        textureColors[j].a = (byte)0;
                    }
                }
            }

            newTexture.SetPixels32(textureColors);
            newTexture.Apply();

            byte[] bytes = newTexture.EncodeToPNG();
            File.WriteAllBytes(Application.dataPath + "/" + folder + "/Converted/" + newName + ".png", bytes);
            Destroy(newTexture);
        }
    }

    List<string> GetAllFiles(string path)
    {
        List<string> allMyFiles = new List<string>();

        string[] dirs = Directory.GetDirectories(path);
        for (int i = 0; i < dirs.Length; i++)
        {
            allMyFiles.AddRange(GetAllFiles(dirs[i]));
        }

        string[] files = Directory.GetFiles(path);
        for (int i = 0; i < files.Length; i++)
        {
            // Compares the last four characters case-sensitively, so only lower-case .bmp files
            // are collected.
            if (files[i].Substring(files[i].Length - 4) == ".bmp")
            {
                allMyFiles.Add(files[i]);
            }
        }

        return allMyFiles;
    }
}
