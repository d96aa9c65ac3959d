/*
 * Finds domains by name, host name or OID and lists them, optionally by type. It also creates and
 * deletes domains, and handles Azure AD domains that have an addition, along with their tokens.
 */
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;

namespace quaravan.Core.DB
{
    public interface IDomainFactory
    {

        IDomain FindByNameAndHostName(String name, String hostName);

        IDomain FindByName(String name);

        IDomain FindByOID(OID oid);

        List<IDomain> GetAll();

        List<IDomain> GetAll(DomainType type);

        IDomain Create(DomainType type, string name, string hostName);

        void Delete(OID oid);

        List<IDomain> GetAzureAdWithAddition();

        void AzureAdResetAllTokens();
    }
}
