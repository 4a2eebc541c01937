/*
 * Stores a remote account as a user name, a comment and a salted SHA-512 password hash, and
 * round-trips it through a bracketed text form. Setting Password hashes the UTF-16 bytes of the
 * text with the salt field, first creating a random salt if none exists. The stored value is the
 * 64-byte digest followed by the salt. ToString writes the record as comma-separated decimal
 * bytes, and the string constructor parses that layout back. VerifyPassword recovers the salt from
 * the tail of the stored hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace LandaRix
{
  public class RemoteUser
  {
    /// <summary>
    /// Every generated salt is exactly this many bytes, so a freshly stored hash is 64 + 15 = 79
    /// bytes.
    /// </summary>
    public const int SALTSIZE = 15;
    private String userName;
    private String comment;
    private byte[] password;
    private byte[] salt;

    /// <summary>
    /// UTF-16 little-endian, so "ab" yields 4 bytes; setting and verifying a password both go
    /// through this encoder, so both see the same bytes.
    /// </summary>
    private static UnicodeEncoding byteConverter = new UnicodeEncoding();

    /// <summary>
    /// salt is still null when Password is assigned here, so the setter creates a new salt.
    /// </summary>
    public RemoteUser(String inUser, String inPassword, String inComment)
    {
      userName = inUser;
      Password = inPassword;
      comment = inComment;
    }

    /// <summary>
    /// Splitting on '{' gives "[", "u:name}", "c:comment}", "p:...}", "s:...}]". Each part keeps
    /// the text after its first colon and drops the trailing "}", or "}]" for the last. The name
    /// and comment must not contain '{'. The byte lists must be comma-separated numbers from 0 to
    /// 255, or Byte.Parse throws.
    /// </summary>
    public RemoteUser(String inRemoteUser)
    {
      String uname, comm, pass, sal;
      byte[] pw, sa;
      String[] temp, temp2;

      // parse the remote user string, remove the brackets and split on :
      String[] spl = inRemoteUser.Split(new char[] { '{' });
      uname = spl[1];
      uname = uname.Substring(uname.IndexOf(":") + 1);
      uname = uname.Remove(uname.Length - 1);

      userName = uname;

      comm = spl[2];
      comm = comm.Substring(comm.IndexOf(":") + 1);
      comm = comm.Remove(comm.Length - 1);

      comment = comm;

      pass = spl[3];
      pass = pass.Substring(pass.IndexOf(":") + 1);
      pass = pass.Remove(pass.Length - 1);
      temp = pass.Split(new char[] { ',' });
      pw = new byte[temp.Length];
      for (int i = 0; i < temp.Length; i++)
      {
        pw[i] = Byte.Parse(temp[i]);
      }

      password = pw;

      sal = spl[4];
      sal = sal.Substring(sal.IndexOf(":") + 1);
      sal = sal.Remove(sal.Length - 2);
      temp2 = sal.Split(new char[] { ',' });
      sa = new byte[temp2.Length];
      for (int i = 0; i < temp2.Length; i++)
      {
        sa[i] = Byte.Parse(temp2[i]);
      }

      salt = sa;
    }

    public String UserName
    {
      get { return userName; }
      set { userName = value; }
    }

    /// <summary>
    /// The getter returns the stored hash bytes, not the plain text, joined by commas. The setter
    /// reuses any existing salt, so a parsed or already-hashed user keeps its old salt.
    /// </summary>
    public String Password
    {
      get 
      {
        String temp = "";
        for (int i = 0; i < password.Length; i++)
        {
          temp += password[i] + ",";
        }
        temp = temp.Remove(temp.Length - 1);
        return temp;
      }
      set { byte[] txt = byteConverter.GetBytes(value); password = ComputeHash(txt, ref salt);  }
    }

    public String Salt
    {
      get
      {
        String temp = "";
        for (int i = 0; i < salt.Length; i++)
        {
          temp += salt[i] + ",";
        }
        temp = temp.Remove(temp.Length - 1);
        return temp;
      }
    }

    public String Comment
    {
      get { return comment; }
      set { comment = value; }
    }

    public bool VerifyPassword(String inPassword)
    {
      byte[] txt = byteConverter.GetBytes(inPassword);

      return VerifyHash(txt, password);
    }

    // [{u:name}{c:comment}{p:93,21,93,56,54}{s:8,7,2,5,23}]

    public override string ToString()
    {
      String wrapped = "[{u:" + userName + "}{c:" + comment + "}{p:" + Password + "}{s:" + Salt + "}]";
      return wrapped;
    }

    /// <summary>
    /// With a null salt, fills a SALTSIZE buffer with nonzero random bytes, then overwrites its
    /// first 4 to 14 bytes with a second random run, so the salt is always 15 bytes. The ref
    /// parameter hands that salt back to the caller. The digest covers the plaintext followed by
    /// the salt, and the result is the digest followed by the salt.
    /// </summary>
    private static byte[] ComputeHash(byte[] plainTextBytes, ref byte[] saltBytes)
    {
      // if salt is null, we create it, else, we use what has been passed in.
      byte[] plainTextWithSaltBytes;
      HashAlgorithm hash;
      byte[] returnHash, hashWithSaltBytes;

      if (saltBytes == null)
      {
        int minSaltSize = 4;
        int maxSaltSize = SALTSIZE;

        Random rand = new Random();
        int saltSize = rand.Next(minSaltSize, maxSaltSize);

        // put a random bunch of bytes in to salt
        RNGCryptoServiceProvider random = new RNGCryptoServiceProvider();
        byte[] tempSalt = new byte[saltSize];
        saltBytes = new byte[SALTSIZE];
        random.GetNonZeroBytes(saltBytes);
        random.GetNonZeroBytes(tempSalt);

        for (int i = 0; i < tempSalt.Length; i++)
        {
          saltBytes[i] = tempSalt[i];
        }
      }
      // now we have our salt, we need to put it on the end of our hashToBeBytes
      plainTextWithSaltBytes = new byte[plainTextBytes.Length + saltBytes.Length];

      for (int i = 0; i < plainTextBytes.Length; i++)
        plainTextWithSaltBytes[i] = plainTextBytes[i];

      for (int i = 0; i < saltBytes.Length; i++)
        plainTextWithSaltBytes[plainTextBytes.Length + i] = saltBytes[i];

      // Once we have our text + salt we can use the algorithm to compute a hash value.
      hash = new SHA512Managed();

      returnHash = hash.ComputeHash(plainTextWithSaltBytes);
      hashWithSaltBytes = new byte[returnHash.Length + saltBytes.Length];
      for (int i = 0; i < returnHash.Length; i++)
        hashWithSaltBytes[i] = returnHash[i];

      for (int i = 0; i < saltBytes.Length; i++)
        hashWithSaltBytes[returnHash.Length + i] = saltBytes[i];

      return hashWithSaltBytes;
    }

    /// <summary>
    /// Anything shorter than one 64-byte digest fails at once. Otherwise every byte after the first
    /// 64 is taken as the salt and the hash is recomputed with it. The full arrays, digest plus
    /// salt, are then compared byte by byte; the salt field is not consulted.
    /// </summary>
    private static bool VerifyHash(byte[] plainTextBytes, byte[] hashValue)
    {
      byte[] originalHash = hashValue;
      int numBitsInHash = 512;
      int numBytesInHash = numBitsInHash / 8;

      if (originalHash.Length < numBytesInHash)
        return false;

      // significant bytes of hash are at the begining, so truncate the end.
      byte[] saltBytes = new byte[originalHash.Length - numBytesInHash];
      for (int i = 0; i < saltBytes.Length; i++)
        saltBytes[i] = originalHash[numBytesInHash + i];

      // recompute the hash of the plainText + salt
      byte[] actualHash = ComputeHash(plainTextBytes, ref saltBytes);

      return hashValue.SequenceEqual(actualHash);
    }
  }
}
