/*
 * Feeds a fixed getLaunchUrl reply through DataContractJsonSerializer into LaunchResponse. It then
 * checks that the status code, the Windows installer address and the launch URL land in the
 * expected members.
 */
namespace Quabenor.Tests
{
    using System;
    using System.IO;
    using System.Net;
    using System.Runtime.Serialization.Json;
    using System.Text;
    using Xunit;

    public class WebLauncherTests
    {
        /// <summary>
        /// A getLaunchUrl reply is read into LaunchResponse the way FetchUrlsAsync reads it.
        /// </summary>
        [Fact]
        public void ReadsLaunchResponse()
        {
            const string Reply = "{\"code\":200,"
                + "\"installer_paths\":{\"win\":\"https://downloads.example/QuabenorInstaller.exe\",\"mac\":\"https://downloads.example/Quabenor.dmg\"},"
                + "\"launch_url\":\"https://launch.example/join/abc123\"}";

            var serializer = new DataContractJsonSerializer(typeof(InstallerBootstrapper.LaunchResponse));
            // The reply is turned into UTF-8 bytes because the serializer reads from a stream, not
            // a string.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(Reply)))
            {
                var json = (InstallerBootstrapper.LaunchResponse)serializer.ReadObject(stream);

                // The JSON number 200 must map onto the HttpStatusCode member Code, where it
                // equals OK.
                Assert.Equal(HttpStatusCode.OK, json.Code);
                // The nested win key is read through Installers. The mac entry is parsed too but
                // not asserted.
                Assert.Equal(new Uri("https://downloads.example/QuabenorInstaller.exe"), json.Installers.Windows);
                Assert.Equal(new Uri("https://launch.example/join/abc123"), json.LaunchUrl);
            }
        }
    }
}
