/// <summary>
/// Byte keys for encryption parameters, namely the mode and two secrets, and the encryption modes
/// themselves.
/// </summary>
public static class EncryptionDataParameters
{
    public const byte Mode = 0;
    public const byte Secret1 = 1;
    public const byte Secret2 = 2;
}

public enum EncryptionMode
{
    PayloadEncryption,
    /// <summary>
    /// DatagramEncryption is set to 10 rather than following PayloadEncryption's 0 as 1.
    /// </summary>
    DatagramEncryption = 10
}
