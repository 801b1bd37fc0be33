using System.IO;
using Xunit;

namespace EvnoMex.Tests
{
    public class RegistrationTests : TestFiles
    {
        [Fact]
        public void StaysInTrialWithoutCodeFileAndWithAWrongCode()
        {
            var registration = new Registration("Shape_plus_dfs23_to_dfs0");
            string codeFile = Path.Combine(Registration.GetGartenixToolboxPath(), "Shape_plus_dfs23_to_dfs0.code");
            File.Delete(codeFile);
            registration.VerifyCodeInFile();
            Assert.False(registration.OkFullFunctionality);

            File.WriteAllText(codeFile, "QUJDREVGR0g=");
            registration.VerifyCodeInFile();
            File.Delete(codeFile);
            Assert.False(registration.OkFullFunctionality);
        }
    }
}
