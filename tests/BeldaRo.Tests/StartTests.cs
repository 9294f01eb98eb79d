using Xunit;

namespace BeldaRo.Tests
{
    /// <summary>
    /// The app's start through MainActivity: first launch, language, location gate, Home.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void FirstLaunchShowsOnboarding()
        {
            var phone = Phone.Start();

            var screen = phone.Text;
            Assert.Contains("== OnBoardingPage ==", screen);
            Assert.Contains("Crea una cuenta o inicia sesión en tu cuenta", screen);
        }
    }
}
