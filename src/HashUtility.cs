/*
 * Turns a string into the lowercase hex text of its SHA-512 digest. The hasher and the string
 * builder are static and are created in Awake, so EncryptString needs an instance to have woken
 * first; before that both are null.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public class HashUtility : MonoBehaviour
{
    private static SHA512Managed _hashUtil;
    private static StringBuilder _stringBuilder;

    private void Awake()
    {
        _hashUtil = new SHA512Managed();
        _stringBuilder = new StringBuilder();
    }

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// hashes a string using SHA512
    /// </summary>
    public static string EncryptString(string input)
    {
        // Empties the builder left over from the previous call, so the new digest isn't appended
        // to the old one.
        if(_stringBuilder.Length > 0)
        {
            _stringBuilder.Remove(0, _stringBuilder.Length);
        }
        var hash = _hashUtil.ComputeHash(Encoding.UTF8.GetBytes(input));
        foreach(byte b in hash)
        {
            // Each byte becomes two lowercase hex digits, so the 64-byte digest gives 128
            // characters.
            _stringBuilder.Append(b.ToString("x2"));
        }

        return _stringBuilder.ToString();
    }
}
