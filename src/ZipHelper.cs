/*
 * Zips a folder tree into an archive created inside that folder, and extracts archives into a
 * folder, both through SharpZipLib streams with an optional password. CompressDirectory lists
 * files recursively through GetFileList, which also adds a slash-ended name for each empty leaf
 * folder, and names each entry relative to the folder's parent. ExtractArchive writes file entries
 * below the output folder, skipping any that resolve outside it, and can delete the archive
 * afterwards.
 */
using System;
using System.IO;
using System.Collections;
using System.Security;
using System.Collections.Generic;

//"SharpZipLib.dll"
using ICSharpCode.SharpZipLib.Zip;

public static class ZipHelper
{
    /// <summary>
    /// アーカイブ圧縮
    /// </summary>
    /// <param name="folderToZip">アーカイブ圧縮したいフォルダパス</param>
    /// <param name="zipName">作成したいアーカイブ名</param>
    /// <param name="password">ファイルに付けるパスワード
    /// 不要なときは、string.Empty
    /// </param>
    public static void CompressDirectory(
      String folderToZip,
      String zipName,
      String password)
    {
        ArrayList arFileList = GetFileList(folderToZip);
        // Entry names keep the folder's own name, because the parent's length plus one for the
        // separator is cut off. Example: C:\data\logs has parent C:\data (7 characters), so
        // C:\data\logs\a.txt becomes logs\a.txt.
        int pathStrIdx = Directory.GetParent(folderToZip).ToString().Length;
        pathStrIdx++;
        // The list is taken before this file exists, so the archive is not packed into itself.
        String zipPath = Path.Combine(folderToZip, zipName);

        ZipOutputStream zipStream = new ZipOutputStream(File.Create(zipPath));

        //本当は不要だが自分の所でパスワードなしはおかしいので
        if (password != null && password != string.Empty)
        {
            zipStream.Password = password;
        }
        //圧縮の度合
        zipStream.SetLevel(9);

        foreach (String arFile in arFileList)
        {
            ZipEntry entry = new ZipEntry(arFile.Remove(0, pathStrIdx));
            zipStream.PutNextEntry(entry);
            // Empty-folder markers become entries with no data.
            if (!arFile.EndsWith("/"))
            {
                FileStream fileStream = File.OpenRead(arFile);
                Byte[] buffer = new Byte[fileStream.Length];
                fileStream.Read(buffer, 0, buffer.Length);
                zipStream.Write(buffer, 0, buffer.Length);
                fileStream.Close();
            }
        }

        zipStream.Finish();
        zipStream.Close();
    }

    private static ArrayList GetFileList(string path)
    {
        ArrayList getFileList = new ArrayList();
        bool isEmpty = true;
        foreach (string file in Directory.GetFiles(path))
        {
            getFileList.Add(file);
            isEmpty = false;
        }

        // A folder with no files and no subfolders is kept as a marker ending in a slash; other
        // folders appear only through their files and subfolders.
        if (isEmpty && Directory.GetDirectories(path).Length == 0)
        {
            getFileList.Add(path + "/");
        }

        foreach (string Dir in Directory.GetDirectories(path))
        {
            foreach (Object obj in GetFileList(Dir))
            {
                getFileList.Add(obj);
            }
        }
        return getFileList;
    }

    /// <summary>
    /// アーカイブを解凍する
    /// </summary>
    /// <param name="targetFile">解凍したいアーカイブファイルパス</param>
    /// <param name="outFolder">解凍したファイルを出力するフォルダ</param>
    /// <param name="password">パスワード
    /// 不要なときは、string.Empty
    /// </param>
    /// <param name="del">true:解凍後にアーカイブファイルを削除</param>
    public static void ExtractArchive(string targetFile,
          string outFolder,
          string password,
          bool del)
    {
        // Throws for a missing archive or an output folder that is null or shorter than three
        // characters.
        if (false == File.Exists(targetFile) ||
            outFolder == null || outFolder.Length < 3)
        {
            throw new Exception("不正なファイルパスです");
        }

        ZipInputStream zipStream = new ZipInputStream(File.OpenRead(targetFile));

        //本当は不要だが自分の所でパスワードはおかしいので
        if (password != null && password != string.Empty)
        {
            zipStream.Password = password;
        }

        ZipEntry entry;

        while ((entry = zipStream.GetNextEntry()) != null)
        {
            String outDir = outFolder;
            string fileName = Path.GetFileName(entry.Name);

            //フォルダが無いなら作る
            if (!Directory.Exists(outDir))
            {
                Directory.CreateDirectory(outDir);
            }

            // Entries with no file name, such as folder entries, and any under __MACOSX/ are
            // skipped, so empty folders are not recreated.
            if ((fileName != string.Empty)
                && (entry.Name.IndexOf(@"__MACOSX/") < 0))
            {
                string outPath = outDir + @"/" + entry.Name;
                //なぜか二重スラッシュになるので置換
                outPath = outPath.Replace(@"//", @"/");

                // The trailing separator makes the prefix test match whole folder names: C:\out\
                // does not match C:\out2\x. Entries resolving outside the folder, such as
                // ../x.txt, are skipped silently, and the test ignores case.
                string basePath = Path.GetFullPath(outDir);
                if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString())
                    && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                {
                    basePath += Path.DirectorySeparatorChar;
                }
                outPath = Path.GetFullPath(outPath);
                if (!outPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                string dirName = Path.GetDirectoryName(outPath);
                if (!Directory.Exists(dirName))
                {
                    Directory.CreateDirectory(dirName);
                }

                FileStream outStream = File.Create(outPath);

                int size = 2048;
                byte[] data = new byte[2048];
                // Copies the current entry in 2048-byte chunks; Read returns 0 at the end of that
                // entry, not of the archive.
                while (true)
                {
                    size = zipStream.Read(data, 0, data.Length);
                    if (size > 0)
                    {
                        outStream.Write(data, 0, size);
                    }
                    else
                    {
                        break;
                    }
                }
                outStream.Close();
            }
        }
        zipStream.Close();

        //削除
        if (del == true)
        {
            // Runs only after the stream is closed, so the archive is no longer held open.
            File.Delete(targetFile);
        }
    }

}
