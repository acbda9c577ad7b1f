using LanbeVel;
using Xunit;

namespace NorreRia.Tests
{
    /// <summary>
    /// The registration key is a device licence: a key that does not decode gives no serial.
    /// </summary>
    public class RegistrationKeyTests
    {
        /// <summary>
        /// Each input fails at a different stage, and both give an empty string, not null.
        /// </summary>
        [Fact]
        public void Key_that_does_not_decode_gives_no_serial()
        {
            // not hex
            Assert.Equal(string.Empty, Class_References.Decode("not a registration key"));

            // hex of "!!!!", which is not Base64
            Assert.Equal(string.Empty, Class_References.Decode("21212121"));
        }
    }
}
