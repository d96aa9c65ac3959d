/*
 * Creates, finds and removes Hp job records scoped to an IEbxSession. Print jobs are created from
 * an IJob, while copy jobs and both scan kinds are created from an Hp GUID string. Lookups go by
 * job, print job id, GUID or OID, and the OID lookup is the only one that takes no session.
 */
using System.Collections.Generic;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB.HpJob
{
    public interface IHpJobFactory
    {
        List<IHpJob> FindBySession(IEbxSession session);
        List<IHpJob> FindBySession(IEbxSession session, HpJobType type);

        List<IHpJob> GetNotCancelledJobs(IEbxSession session);
        IHpJob CreatePrint(IEbxSession session, IJob job);
        IHpJob CreateCopy(IEbxSession session, string hpGuid);
        IHpJob CreateScan4Mail(IEbxSession session, string hpGuid);
        IHpJob CreateScan4Net(IEbxSession session, string hpGuid);

        IHpJob GetHpJobByJob(IEbxSession session, IJob job);
        IHpJob GetHpJobByHpPrintJobId(IEbxSession session, int hpPrintJobId);
        IHpJob GetHpJobByHpGuid(IEbxSession session, string hpGuid);
        IHpJob GetHpJobByOid(OID oid);

        long RemoveAllHpJobs(IEbxSession session);

        bool RemoveHpJob(IHpJob hpJob);
    }
}
