/*
 * Checks the bootstrapper wiring without running an install. The config file beside the test
 * binaries is opened by its path, and its host section names an assembly. That assembly must carry
 * one attribute that points at the expected application type.
 */
namespace Quabenor.Tests
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using Xunit;

    public class HostTests
    {
        /// <summary>
        /// The host reads BootstrapperCore.config, loads the assembly it names and creates the
        /// type that its BootstrapperApplicationAttribute names.
        /// </summary>
        [Fact]
        public void ConfigNamesRegisteredBootstrapperApplication()
        {
            // Mapping the file by path reads BootstrapperCore.config from the test output folder
            // instead of the test runner's own config.
            var map = new ExeConfigurationFileMap
            {
                ExeConfigFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BootstrapperCore.config"),
            };
            var config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            var host = (HostSection)config.GetSection("wix.bootstrapper/host");

            var assembly = Assembly.Load(host.AssemblyName);
            // Single fails the test if the assembly carries no such attribute or more than one.
            var attribute = assembly.GetCustomAttributes(typeof(BootstrapperApplicationAttribute), false)
                .Cast<BootstrapperApplicationAttribute>()
                .Single();

            Assert.Equal("Quabenor.InstallerBootstrapper", attribute.BootstrapperApplicationType.FullName);
            // Only the immediate base type is compared, so an application that derives through an
            // intermediate class fails here.
            Assert.Equal(typeof(BootstrapperApplication), attribute.BootstrapperApplicationType.BaseType);
        }
    }
}
