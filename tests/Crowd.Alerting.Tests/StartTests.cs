using Xunit;

namespace Crowd.Alerting.Tests
{
    public class StartTests
    {
        [Fact]
        public void NewDeviceStartsOnTheLoginScreen()
        {
            using var phone = new TestPhone();
            phone.AssertOn("LoginPage");
        }
    }
}
