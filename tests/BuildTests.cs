/*
 * Checks three parts of the SDK and app without running the phone host: images saved to and read
 * back from isolated storage, a request surviving encryption and decryption, and every XAML-built
 * page or control constructing with its named elements set. Each test calls the code directly and
 * compares with known inputs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Prironor.calnoNo.WindowsPhone.Tools;
using StbImageSharp;
using StbImageWriteSharp;
using Xunit;

namespace Tests
{
    public class BuildTests
    {
        [Fact]
        public void ResourceFilesComeBackFromIsolatedStorage()
        {
            // 3 by 2 pixels at 4 bytes each make 24 bytes; values i*10+5 run from 5 to 235, so
            // none overflows a byte.
            byte[] rgba = new byte[3 * 2 * 4];
            for (int i = 0; i < rgba.Length; i++) rgba[i] = (byte)(i * 10 + 5);
            var png = new MemoryStream();
            new ImageWriter().WritePng(rgba, 3, 2, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, png);
            var jpg = new MemoryStream();
            new ImageWriter().WriteJpg(rgba, 3, 2, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, jpg, 90);
            // Both streams are rewound so that SaveResourceFiles reads them from the start.
            png.Position = jpg.Position = 0;

            Assert.True(IsolatedStorageTools.SaveResourceFiles(new List<Stream> { png, jpg }, new List<string> { "res/a.png", "res/b.jpg" }));
            List<Stream> files = IsolatedStorageTools.ReadResourceFiles(new List<string> { "res/a.png", "res/b.jpg" });

            Assert.Equal(2, files.Count);
            ImageResult a = ImageResult.FromStream(files[0], StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            // PNG is lossless, so the decoded pixels must equal the input exactly; the lossy JPEG
            // is checked only for its start marker and size.
            Assert.Equal(rgba, a.Data);
            byte[] b = ((MemoryStream)files[1]).ToArray();
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, b.Take(2));
            ImageResult jpeg = ImageResult.FromMemory(b);
            Assert.Equal((3, 2), (jpeg.Width, jpeg.Height));
        }

        [Fact]
        public void RequestSurvivesEncryptionAndTheFormBody()
        {
            // The JSON holds Chinese text and the characters &, +, = and % that carry meaning in
            // form bodies and URLs.
            string json = "{\"AI\":\"app\",\"AN\":\"奥运 & +=%\"}";
            string sent = null, back = null, uri = null;
            EnDnManger.Entry(json, (data, action, requestUri) => { sent = data; uri = requestUri; }, _ => { }, "online");
            Assert.Equal("online", uri);
            Assert.DoesNotContain(json, sent);
            // The encrypted text is only letters and digits, so it passes through a form body
            // without escaping, and Dntry must restore the exact JSON.
            Assert.True(sent.All(char.IsLetterOrDigit));
            EnDnManger.Dntry(sent, s => back = s);
            Assert.Equal(json, back);
        }

        [Fact]
        public void EveryPageAndControlConstructsFromItsXaml()
        {
            var types = new[] { typeof(PanoramaApp2.MainPage).Assembly, typeof(EnDnManger).Assembly }
                .SelectMany(a => a.GetTypes())
                .Where(t => t.GetMethod("InitializeComponent") != null)
                .ToList();
            // The count of types with an InitializeComponent method; adding or removing a page or
            // control changes it.
            Assert.Equal(21, types.Count);
            foreach (Type type in types)
            {
                object page = Activator.CreateInstance(type);
                // Internal instance fields are the ones checked here; each must be non-null once
                // the constructor has run, and a failure names type and field.
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.IsAssembly))
                {
                    Assert.True(field.GetValue(page) != null, type.Name + "." + field.Name);
                }
            }
            var main = new PanoramaApp2.MainPage();
            Assert.Equal("jinpaishikebiao", ((System.Windows.Controls.TextBlock)main.FindName("textBlock1")).Tag);
        }
    }
}
