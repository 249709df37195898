using Xunit;

public class ClinicTests
{
    [Fact]
    public void C1_StartChecksTheVersionThenRestoresTheSession()
    {
        using (App app = new App())
        {
            app.Start(false, "0.9");
            Assert.Contains("Une mise à jour est disponible", app.Screen);
            app.Do("click Ignorer");
            Assert.Contains("== Connexion ==", app.Screen);
        }
    }
}
