using System;
using System.IO;

using PelvoTo.Uploader;
using PelvoTo.Uploader.BusinessLogic;
using PelvoTo.Uploader.Commands;
using PelvoTo.Uploader.Properties;
using Xunit;

namespace PelvoTo.Tests
{
    public class UploadTests
    {
        [Fact]
        public void UploadFromFileEndsUploadedWithTheServersCopiesAndSendsTheAuthCodeAfter()
        {
            Settings.Default.AuthCode = "";
            int codesBefore = TestHost.Server.AuthCodesIssued;
            string large = TestHost.CreateImage("large.png", 1200, 900);
            string small = TestHost.CreateImage("small.jpg", 300, 200);
            DescriptorState addedState = DescriptorState.Error;
            ImageDescriptorDelegate added = d => { if (d.FilePath == large) addedState = d.State; };
            Repository.Instance.DescriptorAdded += added;

            CommandProvider.Instance.GetCommand<UploadFromFileCommand>().Execute(new string[] { large });
            ImageDescriptor descriptor = TestHost.WaitForDescriptor(large);
            TestHost.WaitFor(() => descriptor.State != DescriptorState.Uploading);
            Repository.Instance.DescriptorAdded -= added;
            CommandProvider.Instance.GetCommand<UploadFromFileCommand>().Execute(new string[] { small });
            ImageDescriptor second = TestHost.WaitForDescriptor(small);
            TestHost.WaitFor(() => second.State != DescriptorState.Uploading);

            Assert.Equal(DescriptorState.Uploading, addedState);
            Assert.Equal(DescriptorState.Uploaded, descriptor.State);
            Assert.Equal(1200, descriptor.ServerDescriptor.Width);
            ImageCopy[] copies = descriptor.ServerDescriptor.ImageCopies;
            Assert.Equal(new[] { CopyTypes.Original, CopyTypes.Resized }, Array.ConvertAll(copies, c => c.Type));
            Assert.True(copies[1].IsRecomended);
            Assert.Equal(4, copies[0].Links.Length);
            Assert.Equal(DescriptorState.Uploaded, second.State);
            Assert.False(string.IsNullOrEmpty(Settings.Default.AuthCode));
            Assert.Equal(codesBefore + 1, TestHost.Server.AuthCodesIssued);
        }
    }
}
