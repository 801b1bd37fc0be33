using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace EvnoMex
{
    /// <summary>
    /// Registration of a tool of the toolbox on this machine. The registration code is the
    /// vendor's signature of "address|tool name"; only the public key is kept here.
    /// </summary>
    public class Registration
    {
        private const string PublicKey = "<RSAKeyValue><Modulus>rtaOFnven1AW7nc566AuPNUNHJeQ1sp9zyQkEhPGUkuv+r4oKfGqhY0EKJIfQIaREul4ExUKGC4y7+gneqEHlK2mlH6Pv0l05+8hVHVpLLbXjGDebbIkhW6o/3pumH89DCRNKlXDxIhT8AI44uYxwVEBKdPgZ0CAiEZzlZJmoivab9ootisrubEtwEIB3b51c3UXSGY9hyhD8nFa/EUZCjoEmbNvyI7Z6TIaQdc2gwqtObH+E5Rvn7swlBhe4BfSYQncQ36ujn60T1sZ0MMYwGI8VGn3repsLSmCdHUdLWzziQOtymO1ZxgamKQiG4tDu39ytaMcDKhkgQN4XJGFJQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        public string[] ToolName;
        public string[] FilePath;
        public string MacAddress;
        public bool OkFullFunctionality;

        public Registration(string toolName)
        {
            ToolName = new[] { toolName };
            MacAddress = NetworkInterface.GetAllNetworkInterfaces().Select(n => n.GetPhysicalAddress().ToString()).FirstOrDefault(a => a.Length > 0) ?? "";
        }

        /// <summary>
        /// Data folder of the toolbox, created when missing
        /// </summary>
        public static string GetGartenixToolboxPath()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Gartenix Toolbox");
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Full functionality only when the code kept in the data folder for this tool matches this machine's address and the tool's name
        /// </summary>
        public void VerifyCodeInFile()
        {
            OkFullFunctionality = false;
            string codeFile = Path.Combine(GetGartenixToolboxPath(), ToolName[0] + ".code");
            if (!File.Exists(codeFile)) return;
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(PublicKey);
                    byte[] signed = Encoding.UTF8.GetBytes(MacAddress + "|" + ToolName[0]);
                    OkFullFunctionality = rsa.VerifyData(signed, "SHA256", Convert.FromBase64String(File.ReadAllText(codeFile).Trim()));
                }
            }
            catch (FormatException) { }
        }
    }
}
