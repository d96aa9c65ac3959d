using System;
using System.Collections.Generic;
using System.Linq;
using OXPd.Helpers;
using Xunit;

namespace OXPd.Tests
{
    public class IppTests
    {
        // A Print-Job request as IppProxy builds it: operation group, job group with a
        // multi-valued finishings attribute (the second value has no name), then the document.
        [Fact]
        public void PrintJobRequestDecodesBackIntoItsAttributes()
        {
            IppRequest request = new IppRequest();
            request.SetOperationId(IppConstants.IppOperation.IPP_PRINT_JOB);
            request.Data = new byte[] { 0x25, 0x50, 0x44, 0x46 };
            IppAttributeGroup operation = new IppAttributeGroup(IppConstants.IppTag.IPP_TAG_OPERATION);
            operation.AddAttribute(IppConstants.IppTag.IPP_TAG_CHARSET, IppConstants.AttributeNameCharSet, "utf-8");
            operation.AddAttribute(IppConstants.IppTag.IPP_TAG_URI, IppConstants.AttributeNamePrinterUri, "http://127.0.0.1/ipp/print");
            request.AddAttributeGroup(operation);
            IppAttributeGroup job = new IppAttributeGroup(IppConstants.IppTag.IPP_TAG_JOB);
            job.AddAttribute(IppConstants.IppTag.IPP_TAG_INTEGER, "copies", 3);
            job.AddAttribute(IppConstants.IppTag.IPP_TAG_ENUM, "finishings", 4);
            job.AddAttribute(IppAttributeFactory.CreateIppAttribute(IppConstants.IppTag.IPP_TAG_ENUM, null, 20));
            request.AddAttributeGroup(job);

            byte[] bytes = request.ToArray();
            IppResponse decoded = new IppResponse(bytes);

            Assert.Equal(new byte[] { 2, 0, 0, 2 }, bytes.Take(4).ToArray());
            Assert.Equal(request.RequestId, decoded.RequestId);
            Assert.Equal(new byte[] { 1, 2 }, decoded.AttributeGroups.Select(g => g.Tag).ToArray());
            Assert.Equal(new object[] { "utf-8", "http://127.0.0.1/ipp/print" }, decoded.AttributeGroups[0].Attributes.Select(a => a.GetValue()).ToArray());
            IList<IIppAttribute> jobAttributes = decoded.AttributeGroups[1].Attributes;
            Assert.Equal(new[] { "copies", "finishings", null }, jobAttributes.Select(a => a.GetName()).ToArray());
            Assert.Equal(new object[] { 3, 4, 20 }, jobAttributes.Select(a => a.GetValue()).ToArray());
            Assert.Equal(request.Data, decoded.Data);
        }

        // A printer's refusal: IPP status not-found, no job group; the status is read, the job id
        // is not there to read.
        [Fact]
        public void ErrorResponseGivesItsStatusAndNoJob()
        {
            List<byte> bytes = new List<byte> { 2, 0, 0x04, 0x06, 0, 0, 0, 7, 0x01 };
            bytes.AddRange(new IppAttributeString(0x47, "attributes-charset", "utf-8").GetBytes());
            bytes.AddRange(new IppAttributeString(0x41, "status-message", "job not found").GetBytes());
            bytes.Add(0x03);

            IppResponse response = new IppResponse(bytes.ToArray());

            Assert.Equal(IppConstants.IppStatus.IPP_NOT_FOUND, response.StatusCode);
            Assert.Equal(7, response.RequestId);
            Assert.Equal("job not found", response.AttributeGroups[0].Attributes[1].GetValue());
            Assert.Throws<InvalidOperationException>(() => response.GetJobId());
            Assert.Throws<InvalidOperationException>(() => response.GetJobState());
            Assert.Null(response.Data);
        }
    }
}
