// Stand-in for Easy Save 2's ES2Settings: the options passed with every ES2 call. The encryption
// option is kept as given; files are written in ES2's plain text format here either way.
public class ES2Settings
{
    public bool encrypt;
    public string encryptionPassword;
}
