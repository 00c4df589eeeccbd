/*
 * Protects byte blobs for storage by encrypting them with one fixed AES key and IV, then signing
 * the ciphertext with an RSA key, and reverses both steps on load. The static constructor builds
 * the shared AES and RSA objects before any method runs, and every method reuses them.
 * SaveSecureData goes through SignAndEncrypt, which writes the signature followed by the
 * ciphertext. LoadSecureData splits that at 128 bytes, verifies the signature over the ciphertext
 * and decrypts only on a match.
 */
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

public class ServerSecurity
{
    static AesManaged m_aes;
    static RSACryptoServiceProvider m_rsa;
    static RSAParameters m_keys;

    const string c_key = "YOUR_AES_KEY_HEX";
    const string c_iv = "YOUR_AES_IV_HEX";

    const string m_d = "YOUR_RSA_D_HEX";
    const string m_dp = "YOUR_RSA_DP_HEX";
    const string m_dq = "YOUR_RSA_DQ_HEX";
    const string m_e = "010001";
    const string m_iq = "YOUR_RSA_INVERSEQ_HEX";
    const string m_m = "YOUR_RSA_MODULUS_HEX";
    const string m_p = "YOUR_RSA_P_HEX";
    const string m_q = "YOUR_RSA_Q_HEX";

    /// <summary>
    /// Importing the keys here lets CheckIsSigned and LoadSecureData verify data before anything
    /// has been signed.
    /// </summary>
    static ServerSecurity()
    {
        m_aes = new AesManaged();
        m_aes.Key = GetKeyBytes(c_key);
        m_aes.IV = GetKeyBytes(c_iv);

        m_rsa = new RSACryptoServiceProvider();

        m_keys = GetSignitureKeys();
        m_rsa.ImportParameters(m_keys);
    }

    /// <summary>
    /// Parses two hex digits per byte, so "0a1B" gives {0x0A, 0x1B}. An odd-length string makes the
    /// last Substring run past the end and throw.
    /// </summary>
    static byte[] GetKeyBytes(string text)
    {
        byte[] buffer = new byte[text.Length / 2];

        for (int i = 0; i < text.Length; i += 2)
        {
            buffer[i / 2] = System.Convert.ToByte(text.Substring(i, 2), 16);
        }

        return buffer;
    }

    /// <summary>
    /// Null and empty input both raise ArgumentNullException.
    /// </summary>
    public static byte[] Encrypt(byte[] cipherInput)
    {
        if (cipherInput == null || cipherInput.Length <= 0)
        {
            throw new System.ArgumentNullException("plainText");
        }

        byte[] encrypted;
        using (MemoryStream msEncrypt = new MemoryStream())
        {
            // The BinaryWriter writes the raw bytes with no length prefix. Disposing it closes the
            // CryptoStream, which flushes the padded final block. ToArray is therefore read only
            // after that using block ends, or the last block would be missing.
            using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, m_aes.CreateEncryptor(), CryptoStreamMode.Write))
            {
                //encrypt your data using CryptoStream
                using (BinaryWriter cryptoWriter = new BinaryWriter(csEncrypt))
                {
                    //write the binary data into CryptoStream
                    cryptoWriter.Write(cipherInput);
                }
                //binary data now stored in MemoryStream, store it
                encrypted = msEncrypt.ToArray();
            }
        }

        return encrypted;
    }

    /// <summary>
    /// Asking for cipherInput.Length bytes is enough because the plaintext is never longer than the
    /// ciphertext, and ReadBytes stops at the real end.
    /// </summary>
    public static byte[] Decrypt(byte[] cipherInput)
    {
        if (cipherInput == null || cipherInput.Length <= 0)
        {
            throw new System.ArgumentNullException("cipherInput");
        }

        byte[] rtnData = null;
        using (MemoryStream msDecrypt = new MemoryStream(cipherInput))
        {
            using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, m_aes.CreateDecryptor(), CryptoStreamMode.Read))
            {
                using (BinaryReader cryptoReader = new BinaryReader(csDecrypt))
                {
                    rtnData = cryptoReader.ReadBytes(cipherInput.Length);
                }
            }
        }

        return rtnData;
    }

    static RSAParameters GetSignitureKeys()
    {
        RSAParameters m_keys = new RSAParameters();

        m_keys.D = GetKeyBytes(m_d);
        m_keys.DP = GetKeyBytes(m_dp);
        m_keys.DQ = GetKeyBytes(m_dq);
        m_keys.Exponent = GetKeyBytes(m_e);
        m_keys.InverseQ = GetKeyBytes(m_iq);
        m_keys.Modulus = GetKeyBytes(m_m);
        m_keys.P = GetKeyBytes(m_p);
        m_keys.Q = GetKeyBytes(m_q);

        return m_keys;
    }

    public static byte[] HashAndSignBytes(byte[] DataToSign)
    {
        return HashAndSignBytes(DataToSign, m_keys);
    }

    /// <summary>
    /// Imports Key into the shared RSA object before signing. After a call with another key,
    /// CheckIsSigned and LoadSecureData verify against that key. A CryptographicException is
    /// written to the console and gives a null result.
    /// </summary>
    public static byte[] HashAndSignBytes(byte[] DataToSign, RSAParameters Key)
    {
        byte[] HashedData;

        try
        {
            m_rsa.ImportParameters(Key);
            HashedData = m_rsa.SignData(DataToSign, new SHA1CryptoServiceProvider());
            return HashedData;
        }
        catch (CryptographicException e)
        {
            System.Console.WriteLine(e.Message);

            return null;
        }
    }

    /// <summary>
    /// Reads the whole file into the byte overload. An empty file or a failed signature check logs
    /// an error and returns null.
    /// </summary>
    public static byte[] LoadSecureData(string filename)
    {
        StreamReader file = new StreamReader(filename);
        byte[] rtnData = null;

        if (file.BaseStream.Length > 0)
        {
            BinaryReader reader = new BinaryReader(file.BaseStream);

            byte[] data = reader.ReadBytes((int)file.BaseStream.Length);
            rtnData = LoadSecureData(data);

            if (rtnData == null)
            {
                Debug.LogError("SERVER DATA : " + filename + " invalid signiture");
            }
            else
            {
                Debug.Log("SERVER DATA : " + filename + " loaded ok");
            }
        }
        else
        {
            Debug.LogError("SERVER DATA : " + filename + " invalid file length");
        }

        file.Close();

        return rtnData;
    }

    /// <summary>
    /// Checks the signature without decrypting. Input shorter than 128 bytes returns false before
    /// any read.
    /// </summary>
    public static bool CheckIsSigned(byte[] inputData)
    {
        MemoryStream sig_ms = new MemoryStream(inputData);
        BinaryReader sig_br = new BinaryReader(sig_ms);

        if (inputData.Length >= 128)
        {
            byte[] sigdata = sig_br.ReadBytes(128);
            byte[] EncryptData = sig_br.ReadBytes(inputData.Length - 128);

            sig_ms.Close();

            if (m_rsa.VerifyData(EncryptData, new SHA1CryptoServiceProvider(), sigdata))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        sig_ms.Close();

        return false;
    }

    /// <summary>
    /// This overload does no length check, so input under 128 bytes gives the second read a
    /// negative count and BinaryReader throws.
    /// </summary>
    public static byte[] LoadSecureData(byte[] inputData)
    {
        MemoryStream sig_ms = new MemoryStream(inputData);
        BinaryReader sig_br = new BinaryReader(sig_ms);

        byte[] sigdata = sig_br.ReadBytes(128);
        byte[] EncryptData = sig_br.ReadBytes(inputData.Length - 128);

        sig_ms.Close();

        if (m_rsa.VerifyData(EncryptData, new SHA1CryptoServiceProvider(), sigdata))
        {
            EncryptData = Decrypt(EncryptData);
            return EncryptData;
        }
        else
        {
            Debug.Log("SERVER DATA : byte[] invalid signiture");
        }

        return null;
    }

    /// <summary>
    /// Any exception, including one from signing or encrypting, is logged and swallowed, so the
    /// caller gets no sign that the file was not written.
    /// </summary>
    public static void SaveSecureData(string filename, byte[] data)
    {
        Debug.Log("SERVER DATA : SaveSecureData");

        try
        {
            StreamWriter file = new StreamWriter(filename);
            BinaryWriter writer = new BinaryWriter(file.BaseStream);

            byte[] output = SignAndEncrypt(data);

            writer.Write(output);
            file.Close();

            Debug.Log(string.Format("SERVER DATA : SaveSecureData {0} saved", filename));
        }
        catch (System.Exception ex)
        {
            Debug.Log("SERVER DATA : SaveSecureData Exception");
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// The signature and ciphertext are joined with no length fields, so the readers can split them
    /// only because they take exactly 128 bytes as the signature. ToArray still works after Close,
    /// since MemoryStream keeps its buffer.
    /// </summary>
    public static byte[] SignAndEncrypt(byte[] data)
    {
        byte[] EncryptedData = Encrypt(data);
        byte[] SignedData = HashAndSignBytes(EncryptedData);

        MemoryStream ms = new MemoryStream();
        BinaryWriter bw = new BinaryWriter(ms);

        bw.Write(SignedData);
        bw.Write(EncryptedData);

        ms.Close();

        return ms.ToArray();
    }
}
