/*
 * String and path helpers: one replaces a fixed set of character sequences in a string, the other
 * finds the file location of the executing assembly.
 */
using System;

using System.Security.Cryptography;
using System.IO;
using System.Resources;
using System.Reflection;


internal sealed class PathNormalizer
{
    /// <summary>        
    /// This will remove defines characters from a string
    /// </summary>
    internal static string RemoveCharACharB(string trim, char remove)
    {
        // The char becomes the replacement text for every listed sequence; the char itself is not
        // removed.
        string removeme = new string(remove, 1);
        return RemoveCharACharB(trim, removeme);
    }
    /// <summary>
    /// Replaces with the empty string, so every listed sequence is deleted.
    /// </summary>
    internal static string RemoveCharACharB(string trim)
    {
        return RemoveCharACharB(trim, string.Empty);
    }


    /// <summary>        
    /// This will remove defines characters from a string
    /// </summary>
    internal static string RemoveCharACharB(string trim, string replacew)
    {
        // Replaces each of the nine sequences in turn, so replacement text can itself be matched
        // by a later entry. Null or empty input is returned unchanged.
        string newValue = trim;
        string[] chars =
            {
                StringResources.DecodeString(-1158598528),
                StringResources.DecodeString(-1158655281),
                StringResources.DecodeString(-1158655939),
                StringResources.DecodeString(-1158622287),
                StringResources.DecodeString(-1158550460),
                StringResources.DecodeString(-1158646776),
                StringResources.DecodeString(-1158652398),
                StringResources.DecodeString(-1158652362),
                StringResources.DecodeString(-1158621809)
            };

        if (!string.IsNullOrEmpty(trim))
        {
            foreach (string cdelim in chars)
            {
                newValue = newValue.Replace(cdelim, replacew);
            }
        }
        return newValue;
    }

    /// <summary>
    /// Returns Assembly.Location when that file exists. Otherwise it falls back to CodeBase and
    /// strips a file URI prefix, matched without regard to case, keeping the rest as written.
    /// </summary>
    internal static string GetCurrentModuleLocation()
    {
        Assembly ass = System.Reflection.Assembly.GetExecutingAssembly();
        string sLoc = ass.Location;

        if (!File.Exists(sLoc))
        {
            sLoc = Assembly.GetExecutingAssembly().GetName().CodeBase;
            // clean this up, if it is has our prefext, remove it
            if (sLoc.ToLower().StartsWith(@"file:///"))
            {
                sLoc = sLoc.Substring(8);
            }
            if (sLoc.ToLower().StartsWith(@"file://"))
            {
                sLoc = sLoc.Substring(6);
            }
        }
        return sLoc;
    }
}
