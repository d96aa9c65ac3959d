/*
 * Defines a named card profile and its factory. A profile holds front and rear skip counts, a data
 * length, a reverse flag, a converter and a formatter, and PrepareCardID turns a raw card string
 * into a card ID. The factory stores profiles and resolves the default one.
 */
using quaravan.ToolBox.Misc;
using quaravan.Core.DB.NestedBson;
using System;
using System.Collections.Generic;

namespace quaravan.Core.DB
{
    public interface ICardProfile
    {
        OID Oid { get; }

        string Name { get; set; }

        int SkipFront { get; set; }

        int SkipRear { get; set; }

        int DataLength { get; set; }

        bool Reverse { get; set; }

        CardProfileConvertType Converter { get; set; }

        CardProfileFormatType Formater { get; set; }

        /// <summary>
        /// Read-only on this interface; SetDefaultFlag is the way to change it here.
        /// </summary>
        bool DefaultProfile { get; }

        DateTime Created { get; }

        void SetDefaultFlag(bool asNewDefault);

        string PrepareCardID(string ipOrSerial, string card);
    }

    public interface ICardProfileFactory
    {

        ICardProfile FindByOID(OID oid);

        ICardProfile FindByName(string name, bool ignoreCase);

        ICardProfile FindDefault();

        List<ICardProfile> GetAll();

        ICardProfile Create(string name);

        long Delete(List<OID> oids);

        string PrepareDefaultCardID(string ipOrSerial, string card);
    }
}
