/*
 * Checks DesignerSerializer on XML held in memory streams. Registered types are written under
 * their element names and read back as the same type. Unregistered objects, references and unknown
 * element names are rejected with distinct exceptions.
 */
using System;
using System.IO;
using System.Text;
using GardeRel;
using GardeRel.Classes;
using Xunit;

namespace Tests
{
    public class SerializerTests
    {
        private readonly DesignerSerializer _serializer = new DesignerSerializer();

        private object Load(string xml)
        {
            return _serializer.Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
        }

        [Theory]
        [InlineData(typeof(ControlInfo), "<Control />")]
        [InlineData(typeof(PreviewInfo), "<PreviewInfo />")]
        [InlineData(typeof(ThemeItemDesignerInfo), "<ThemeItemDesignerInfo />")]
        public void RegisteredTypesRoundTrip(Type type, string element)
        {
            var stream = new MemoryStream();
            _serializer.Serialize(stream, Activator.CreateInstance(type));
            var xml = Encoding.UTF8.GetString(stream.ToArray());
            // ControlInfo is written as Control, so the element name is not always the type name.
            Assert.Contains(element, xml);
            Assert.IsType(type, Load(xml));
        }

        [Fact]
        public void UnregisteredObjectFailsToSave()
        {
            Assert.Throws<NotSupportedException>(() => _serializer.Serialize(new MemoryStream(), new Uri("http://localhost/")));
        }

        [Fact]
        public void ReferencesAndUnknownNamesFailToLoad()
        {
            // An element carrying a ref attribute fails with this exact message instead of being
            // resolved.
            var error = Assert.Throws<NotSupportedException>(() => Load("<Control><Owner ref=\"Form1\" /></Control>"));
            Assert.Equal("References are not supported.", error.Message);
            // Only PreviewInfo is a registered name, so Preview fails as invalid data.
            Assert.Throws<InvalidDataException>(() => Load("<Preview />"));
        }
    }
}
