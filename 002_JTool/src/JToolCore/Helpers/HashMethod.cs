/*
 * Declares two enums: how a byte array is rendered as text (Base64 or upper- or lower-case hex,
 * besides Default), and which hash algorithm to use, with Md5 and Sha1 marked obsolete.
 */
using System.Security.Cryptography;

namespace System
{
    public enum ByteArrayToStringMethod
    {
        Default,
        Base64,
        HexUpperCase,
        HexLowerCase
    }
}

namespace System.Security.Cryptography
{
    public enum HashMethod
    {
        Default,
        [Obsolete(@"MD5 has been cracked and should only be used in unimportant places. It is recommended to use SHA-512 or newer hash methods instead.")]
        Md5,
        [Obsolete(@"SHA-1 has been proven to be insecure and should only be used in unimportant places. It is recommended to use SHA-512 or newer hash methods instead.")]
        Sha1,
        Sha256,
        Sha384,
        Sha512,
        Sha3_256,
        Sha3_384,
        Sha3_512
    }
}
