/*
 * Runs one round trip through AesCrypto: encrypts a fixed message to Base64, prints it, then
 * decrypts it with the same parameters and prints the result.
 */
using System;

internal sealed class CipherDemo
{
    public CipherDemo()
    {
    }

    private static void Check(string[] args)
    {
        string EncryptString = "Message";
        string pValue = "yfd%345nvkbO34";
        string pPhraseValue = "cg9yu8yrbi3yb48yerb99";
        string pAssembly = "SHA1";
        int pCount = 2;
        string pvVector = "@1B2c3D4e5F6g7H8";
        int kLength = 256;

        Console.WriteLine(string.Format("The Encrypt String is {0}", EncryptString));

        string cipherText = AesCrypto.EncryptToBase64(EncryptString, pValue, pPhraseValue, pAssembly, pCount, pvVector, kLength);

        Console.WriteLine(string.Format("The cipherText is {0}", cipherText));

        // Every argument must match the encryption call, or a different key or vector is derived
        // and the text does not come back.
        EncryptString = AesCrypto.DecryptFromBase64(cipherText, pValue, pPhraseValue, pAssembly, pCount, pvVector, kLength);
        Console.WriteLine(string.Format("The Original String is {0}", EncryptString));
    }
}
