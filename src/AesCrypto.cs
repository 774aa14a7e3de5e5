using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;

/// <summary>
/// Rijndael helpers in CBC mode with the default 128-bit block and PKCS7 padding. Decryption needs
/// exactly the same pass phrase, salt, hash name, iteration count, IV and key size that were used
/// to encrypt.
/// </summary>
public sealed class AesCrypto
{
	/// <summary>
	/// Holds no state; every member is static.
	/// </summary>
	public AesCrypto()
	{
	}

    /// <param name="plainText">Text to be encrypted</param>
    /// <param name="passPhrase">Any string . This will be used to generate the key</param>
    /// <param name="saltValue">Any string (Needs to be the same for encrypting and decrypting)</param>
    /// <param name="hashAlgorithm">Can be either SHA1 or MD5</param>
    /// <param name="passwordIterations">Any number , generally 2 is used</param>
    /// <param name="initVector">Has to be 16 ASCII characters</param>
    /// <param name="keySize">Can be 128 , 192 or 256</param>
    /// <returns>Encrypted Text</returns>
    public static string EncryptToBase64(string plainText,
                                    string passPhrase,
                                    string saltValue,
                                    string hashAlgorithm,
                                    int passwordIterations,
                                    string initVector,
                                    int keySize)
    {
        // Convert strings into byte arrays.
        // Let us assume that strings only contain ASCII codes.
        // If strings include Unicode characters, use Unicode, UTF7, or UTF8 
        // encoding.
        byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
        // The IV must come out as exactly 16 bytes, the block size, or CreateEncryptor throws a
        // CryptographicException. Non-ASCII characters in the IV or salt become '?', so strings
        // that differ only in such characters give the same bytes.
        byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
        // The text is UTF-8, matching the decoding in DecryptFromBase64 and DecryptBytesToString,
        // so Unicode text comes back unchanged.
        byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

        // First, we must create a password, from which the key will be
        // derived. This password will be generated from the specified
        // passphrase and salt value. The password will be created using
        // the specified hash algorithm. Password creation can be done in
        // several iterations.
        PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations);
        
        // Use the password to generate pseudo-random bytes for the encryption
        // key. Specify the size of the key in bytes (instead of bits).
        byte[] key = password.GetBytes(keySize / 8);

        // Create uninitialized Rijndael encryption object.
        RijndaelManaged symmetricKey = new RijndaelManaged();

        // It is reasonable to set encryption mode to Cipher Block Chaining
        // (CBC). Use default options for other symmetric key parameters.
        symmetricKey.Mode = CipherMode.CBC;

        // Generate encryptor from the existing key bytes and initialization 
        // vector. Key size will be defined based on the number of the key 
        // bytes.
        ICryptoTransform encryptor = symmetricKey.CreateEncryptor(key, initVectorBytes);

        // Define memory stream which will be used to hold encrypted data.
        MemoryStream memoryStream = new MemoryStream();

        // Define cryptographic stream (always use Write mode for encryption).
        CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
        // Start encrypting.
        cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);

        // Finish encrypting.
        cryptoStream.FlushFinalBlock();

        // Convert our encrypted data from a memory stream into a byte array.
        byte[] cipherTextBytes = memoryStream.ToArray();

        // Close both streams.
        memoryStream.Close();
        // The cipher bytes were copied before either Close, so the closing order does not change
        // the result. The output is the input length rounded up to the next multiple of 16, plus a
        // full block when it already is one: 5 bytes give 16, and 16 give 32. Base64 then turns 16
        // bytes into 24 characters.
        cryptoStream.Close();

        // Convert encrypted data into a base64-encoded string.
        string cipherText = Convert.ToBase64String(cipherTextBytes);

        // Return encrypted string.
        return cipherText;


    }
    /// <summary>
    /// Same derivation and cipher as EncryptToBase64, returning raw cipher bytes instead of Base64.
    /// keySize / 8 is the key length: 128, 192 or 256 bits make 16, 24 or 32 bytes, and any other
    /// size makes CreateEncryptor throw.
    /// </summary>
    public static byte[] EncryptToBytes(string plainText,
                               string passPhrase,
                               string saltValue,
                               string hashAlgorithm,
                               int passwordIterations,
                               string initVector,
                               int keySize)
    {
        // Convert strings into byte arrays.
        // Let us assume that strings only contain ASCII codes.
        // If strings include Unicode characters, use Unicode, UTF7, or UTF8 
        // encoding.
        byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
        // As above, the IV and salt pass through ASCII, and the IV must yield exactly 16 bytes.
        byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
        // Each call builds a new PasswordDeriveBytes and takes its first keySize / 8 bytes, so
        // identical inputs always give the same key. A second GetBytes call on one instance would
        // continue the byte stream and give different bytes.
        byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

        // First, we must create a password, from which the key will be
        // derived. This password will be generated from the specified
        // passphrode and salt value. The password will be created using
        // the specified hash algorithm. Password creation can be done in
        // several iterations.
        PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase,
                                                               saltValueBytes,
                                                               hashAlgorithm,
                                                               passwordIterations);

        // Use the password to generate pseudo-random bytes for the encryption
        // key. Specify the size of the key in bytes (instead of bits).
        byte[] keyBytes = password.GetBytes(keySize / 8);

        // Create uninitialized Rijndael encryption object.
        RijndaelManaged symmetricKey = new RijndaelManaged();

        // It is reasonable to set encryption mode to Cipher Block Chaining
        // (CBC). Use default options for other symmetric key parameters.
        symmetricKey.Mode = CipherMode.CBC;

        // Generate encryptor from the existing key bytes and initialization 
        // vector. Key size will be defined based on the number of the key 
        // bytes.
        ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes,
                                                         initVectorBytes);

        // Define memory stream which will be used to hold encrypted data.
        MemoryStream memoryStream = new MemoryStream();

        // Define cryptographic stream (always use Write mode for encryption).
        CryptoStream cryptoStream = new CryptoStream(memoryStream,
                                                     encryptor,
                                                     CryptoStreamMode.Write);
        // Start encrypting.
        cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);

        // Finish encrypting.
        cryptoStream.FlushFinalBlock();

        // Convert our encrypted data from a memory stream into a byte array.
        byte[] cipherTextBytes = memoryStream.ToArray();

        // Includes the final padded block, because ToArray runs after FlushFinalBlock.
        return cipherTextBytes;
    }
    /// <summary>
    /// Encrypts raw bytes with no text encoding step; DecryptBytes returns the same bytes. An empty
    /// array still produces one 16-byte block of padding.
    /// </summary>
    public static byte[] EncryptBytes(byte[] plainText,
                               string passPhrase,
                               string saltValue,
                               string hashAlgorithm,
                               int passwordIterations,
                               string initVector,
                               int keySize)
    {
        // Convert strings into byte arrays.
        // Let us assume that strings only contain ASCII codes.
        // If strings include Unicode characters, use Unicode, UTF7, or UTF8 
        // encoding.
        byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
        byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
        // The caller's array is used directly, and a null array fails at the Write call.
        byte[] plainTextBytes = plainText;
         
        // First, we must create a password, from which the key will be
        // derived. This password will be generated from the specified
        // passphrode and salt value. The password will be created using
        // the specified hash algorithm. Password creation can be done in
        // several iterations.
        
        PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase,
                                                               saltValueBytes,
                                                               hashAlgorithm,
                                                               passwordIterations);

        // Use the password to generate pseudo-random bytes for the encryption
        // key. Specify the size of the key in bytes (instead of bits).
        byte[] keyBytes = password.GetBytes(keySize / 8);

        // Create uninitialized Rijndael encryption object.
        RijndaelManaged symmetricKey = new RijndaelManaged();

        // It is reasonable to set encryption mode to Cipher Block Chaining
        // (CBC). Use default options for other symmetric key parameters.
        symmetricKey.Mode = CipherMode.CBC;

        // Generate encryptor from the existing key bytes and initialization 
        // vector. Key size will be defined based on the number of the key 
        // bytes.
        ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes,
                                                         initVectorBytes);

        // Define memory stream which will be used to hold encrypted data.
        MemoryStream memoryStream = new MemoryStream();

        // Define cryptographic stream (always use Write mode for encryption).
        CryptoStream cryptoStream = new CryptoStream(memoryStream,
                                                     encryptor,
                                                     CryptoStreamMode.Write);
        // Start encrypting.
        cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);

        // Finish encrypting.
        cryptoStream.FlushFinalBlock();

        // Convert our encrypted data from a memory stream into a byte array.
        byte[] cipherTextBytes = memoryStream.ToArray();

        // Same length rule as EncryptToBase64: the input rounded up to a whole 16-byte block, with
        // at least one byte of padding.
        return cipherTextBytes;
    }

    
    /// <summary>
    /// Reverses EncryptToBase64 when given the same six settings. A wrong key, IV or salt usually
    /// fails the padding check with a CryptographicException, raised while reading.
    /// </summary>
    public static string DecryptFromBase64(string cipherText,
                                    string passPhrase,
                                    string saltValue,
                                    string hashAlgorithm,
                                    int passwordIterations,
                                    string initVector,
                                    int keySize)
    {
        // Convert strings defining encryption key characteristics into byte
        // arrays. Let us assume that strings only contain ASCII codes.
        // If strings include Unicode characters, use Unicode, UTF7, or UTF8
        // encoding.

        byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
        byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
        // Text that is not valid Base64 throws a FormatException here, before any key work.
        byte[] cipherTextBytes = Convert.FromBase64String(cipherText);

        // First, we must create a password, from which the key will be 
        // derived. This password will be generated from the specified 
        // passphrase and salt value. The password will be created using
        // the specified hash algorithm. Password creation can be done in
        // several iterations.
        PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase,
                                                               saltValueBytes,
                                                               hashAlgorithm,
                                                               passwordIterations);

        // Use the password to generate pseudo-random bytes for the encryption
        // key. Specify the size of the key in bytes (instead of bits).
        byte[] keyBytes = password.GetBytes(keySize / 8);

        // Create uninitialized Rijndael encryption object.
        RijndaelManaged symmetricKey = new RijndaelManaged();

        // It is reasonable to set encryption mode to Cipher Block Chaining
        // (CBC). Use default options for other symmetric key parameters.
        symmetricKey.Mode = CipherMode.CBC;

        // Generate decryptor from the existing key bytes and initialization 
        // vector. Key size will be defined based on the number of the key 
        // bytes.
        ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes,
                                                             initVectorBytes);

        // Define memory stream which will be used to hold encrypted data.
        MemoryStream memoryStream = new MemoryStream(cipherTextBytes);

        // Read mode decrypts as bytes are pulled from the memory stream. The padding is checked
        // and removed when the final block is read.
        CryptoStream cryptoStream = new CryptoStream(memoryStream,
                                                      decryptor,
                                                      CryptoStreamMode.Read);

        // Since at this point we don't know what the size of decrypted data
        // will be, allocate the buffer long enough to hold ciphertext;
        // plaintext is never longer than ciphertext.
        byte[] plainTextBytes = new byte[cipherTextBytes.Length];

        // Start decrypting.
        int decryptedByteCount = ReadAll(cryptoStream, plainTextBytes);

        // Close both streams.
        memoryStream.Close();
        // decryptedByteCount already excludes the padding, so it, not the buffer length, bounds
        // the text below.
        cryptoStream.Close();

        // Convert decrypted data into a string. 
        // Let us assume that the original plaintext string was UTF8-encoded.
        string plainText = Encoding.UTF8.GetString(plainTextBytes,
                                                   0,
                                                   decryptedByteCount);

        // Return decrypted string.   
        return plainText;
        }

    /// <summary>
    /// Byte-array counterpart of DecryptFromBase64, for output of EncryptToBytes. The plain bytes
    /// are decoded as UTF-8.
    /// </summary>
    public static string DecryptBytesToString(byte[] cipherText,
                                   string passPhrase,
                                   string saltValue,
                                   string hashAlgorithm,
                                   int passwordIterations,
                                   string initVector,
                                   int keySize)
    {
        // Convert strings defining encryption key characteristics into byte
        // arrays. Let us assume that strings only contain ASCII codes.
        // If strings include Unicode characters, use Unicode, UTF7, or UTF8
        // encoding.
        byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
        byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
        // Used as given; a null array fails when the memory stream is built.
        byte[] cipherTextBytes = cipherText;

        // First, we must create a password, from which the key will be 
        // derived. This password will be generated from the specified 
        // passphrase and salt value. The password will be created using
        // the specified hash algorithm. Password creation can be done in
        // several iterations.
        PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase,
                                                               saltValueBytes,
                                                               hashAlgorithm,
                                                               passwordIterations);

        // Use the password to generate pseudo-random bytes for the encryption
        // key. Specify the size of the key in bytes (instead of bits).
        byte[] keyBytes = password.GetBytes(keySize / 8);

        // Create uninitialized Rijndael encryption object.
        RijndaelManaged symmetricKey = new RijndaelManaged();

        // It is reasonable to set encryption mode to Cipher Block Chaining
        // (CBC). Use default options for other symmetric key parameters.
        symmetricKey.Mode = CipherMode.CBC;

        // Generate decryptor from the existing key bytes and initialization 
        // vector. Key size will be defined based on the number of the key 
        // bytes.
        ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes,
                                                             initVectorBytes);

        // Define memory stream which will be used to hold encrypted data.
        MemoryStream memoryStream = new MemoryStream(cipherTextBytes);

        // The buffer below is sized to the cipher length, which always exceeds the plain length:
        // 32 cipher bytes hold at most 31 plain bytes.
        CryptoStream cryptoStream = new CryptoStream(memoryStream,
                                                      decryptor,
                                                      CryptoStreamMode.Read);

        // Since at this point we don't know what the size of decrypted data
        // will be, allocate the buffer long enough to hold ciphertext;
        // plaintext is never longer than ciphertext.
        byte[] plainTextBytes = new byte[cipherTextBytes.Length];

        // Start decrypting.
        int decryptedByteCount = ReadAll(cryptoStream, plainTextBytes);

        // Close both streams.
        memoryStream.Close();
        cryptoStream.Close();

        // Invalid UTF-8 sequences become replacement characters instead of throwing.
        string plainText = Encoding.UTF8.GetString(plainTextBytes,
                                                   0,
                                                   decryptedByteCount);

        // Return decrypted string.   
        return plainText;
    }

    /// <summary>
    /// Returns the plain bytes exactly as they were passed to EncryptBytes, with the same six
    /// settings required.
    /// </summary>
    public static byte[] DecryptBytes(byte[] cipherText,
                            string passPhrase,
                            string saltValue,
                            string hashAlgorithm,
                            int passwordIterations,
                            string initVector,
                            int keySize)
    {
        // Convert strings defining encryption key characteristics into byte
        // arrays. Let us assume that strings only contain ASCII codes.
        // If strings include Unicode characters, use Unicode, UTF7, or UTF8
        // encoding.
        byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
        byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
        byte[] cipherTextBytes = cipherText;

        // First, we must create a password, from which the key will be 
        // derived. This password will be generated from the specified 
        // passphrase and salt value. The password will be created using
        // the specified hash algorithm. Password creation can be done in
        // several iterations.
        PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase,
                                                               saltValueBytes,
                                                               hashAlgorithm,
                                                               passwordIterations);

        // Use the password to generate pseudo-random bytes for the encryption
        // key. Specify the size of the key in bytes (instead of bits).
        byte[] keyBytes = password.GetBytes(keySize / 8);

        // Create uninitialized Rijndael encryption object.
        RijndaelManaged symmetricKey = new RijndaelManaged();

        // It is reasonable to set encryption mode to Cipher Block Chaining
        // (CBC). Use default options for other symmetric key parameters.
        symmetricKey.Mode = CipherMode.CBC;

        // Generate decryptor from the existing key bytes and initialization 
        // vector. Key size will be defined based on the number of the key 
        // bytes.
        ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes,
                                                             initVectorBytes);

        // Define memory stream which will be used to hold encrypted data.
        MemoryStream memoryStream = new MemoryStream(cipherTextBytes);

        CryptoStream cryptoStream = new CryptoStream(memoryStream,
                                                      decryptor,
                                                      CryptoStreamMode.Read);

        // Since at this point we don't know what the size of decrypted data
        // will be, allocate the buffer long enough to hold ciphertext;
        // plaintext is never longer than ciphertext.
        byte[] plainTextBytes = new byte[cipherTextBytes.Length];

        // Start decrypting.
        int decryptedByteCount = ReadAll(cryptoStream, plainTextBytes);

        // Close both streams.
        memoryStream.Close();
        cryptoStream.Close();

        // Trims the cipher-sized buffer to the bytes actually decrypted: a 20-byte input encrypts
        // to 32 bytes and comes back as 20.
        byte[] copyData = new byte[decryptedByteCount];
        for (int count1 = 0; count1 < decryptedByteCount; count1++)
        {
            copyData[count1] = plainTextBytes[count1];
        }
        return copyData;
    }

    /// <summary>
    /// Reads until the buffer is full or the stream ends, since one Read may return fewer bytes
    /// than are left; returns the count read.
    /// </summary>
    private static int ReadAll(CryptoStream cryptoStream, byte[] buffer)
    {
        int count = 0;
        int readCount;
        while ((readCount = cryptoStream.Read(buffer, count, buffer.Length - count)) > 0)
            count += readCount;
        return count;
    }
}
