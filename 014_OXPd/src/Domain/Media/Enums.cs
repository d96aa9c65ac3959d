namespace OXPd.Domain.Media {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/media/2014/06/26")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/media/2014/06/26")]
    public enum MediaInputId {
        
        Adf,
        
        EnvelopeFeed,
        
        Flatbed,
        
        ManualFeedTray,
        
        Tray1,
        
        Tray2,
        
        Tray3,
        
        Tray4,
        
        Tray5,
        
        Tray6,
        
        Tray7,
        
        Tray8,
        
        Tray9,
        
        Tray10,
        
        Tray11,
        
        Tray12,
        
        Tray13,
        
        Tray14,
        
        Tray15,
        
        Tray16,
        
        Auto,
        
        Other,
        
        Duplexer,
        
        External,
        
        ExternalTray1,
        
        ExternalTray2,
        
        ExternalTray3,
        
        ExternalTray4,
        
        ExternalTray5,
        
        ExternalTray6,
        
        ExternalTray7,
        
        ExternalTray8,
        
        ExternalTray9,
        
        ExternalTray10,
        
        MultipurposeTray,
        
        PhotoTray,
        
        RearManualFeed,
        
        Roll1,
        
        Roll2,
        
        Roll3,
        
        Roll4,
        
        EnvelopeFeedJobSettings,
        
        Tray1JobSettings,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/media/2014/06/26")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/media/2014/06/26")]
    public enum MediaOutputId {
        
        Accessory,
        
        Adf,
        
        Auto,
        
        Booklet,
        
        Default,
        
        DocumentFeeder,
        
        External,
        
        FaceDown,
        
        FaceDownCorrectOrder,
        
        FaceUp,
        
        FaceUpStraightestPath,
        
        Fax,
        
        Folded,
        
        Left,
        
        LeftStraightestPath,
        
        Lower,
        
        LowerBooklet,
        
        LowerLeft,
        
        LowerLeftHighestCapacity,
        
        LowerStacker,
        
        MainCopier,
        
        Middle,
        
        MiddleLeft,
        
        OutputBin1,
        
        OutputBin2,
        
        OutputBin3,
        
        OutputBin4,
        
        OutputBin5,
        
        OutputBin6,
        
        OutputBin7,
        
        OutputBin8,
        
        OutputBin9,
        
        OutputBin10,
        
        OutputBin11,
        
        OutputBin12,
        
        OutputBin13,
        
        OutputBin14,
        
        OutputBin15,
        
        OutputBin16,
        
        Rear,
        
        RearFaceUp,
        
        RearStraightestPath,
        
        Stacker,
        
        Standard,
        
        StandardCorrectOrder,
        
        StandardTop,
        
        Top,
        
        Upper,
        
        UpperFaceUp,
        
        UpperLeft,
        
        UpperLeftBins,
        
        UpperLeftStraightestPath,
        
        VirtualBins1To3,
        
        VirtualBins1To5,
        
        VirtualBins1To8,
        
        VirtualBins1To10,
        
        VirtualBins2To8,
        
        VirtualFinisherBins,
        
        VirtualLeftBins,
        
        Other,
        
        Alternate,
        
        Bottom,
        
        Center,
        
        Collator,
        
        Duplexer,
        
        EngineOptionalBin1,
        
        LargeCapacity,
        
        MyMailbox,
        
        Right,
        
        Side,
        
        StackerFacedown,
        
        StackerFaceUp,
        
        StackerStaples,
        
        UniversalOutputBin,
        
        Stapler,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/media/2014/06/26")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/media/2014/06/26")]
    public enum MediaSizeId {
        
        ANSI_A_8point5x11in,
        
        ANSI_A_Rotated_8point5x11in,
        
        ANSI_B_11x17in,
        
        ANSI_C_17x22in,
        
        ANSI_D_22x34in,
        
        ANSI_E_34x44in,
        
        ANSI_F_28x40in,
        
        Architectural_A_9x12in,
        
        Architectural_B_12x18in,
        
        Architectural_C_18x24in,
        
        Architectural_D_24x36in,
        
        Architectural_E_36x48in,
        
        Architectural_E1_30x42in,
        
        Architectural_E2_26x38in,
        
        Architectural_E3_27x39in,
        
        DIN_2A0_1189x1682mm,
        
        DIN_4A0_1682x2378mm,
        
        DL_99x210mm,
        
        Envelope_A2_4point375x5point75in,
        
        Envelope_Catalog1_6x9in,
        
        Envelope_Comm10_4point125x9point5in,
        
        Envelope_Comm6point75_3point625x6point5in,
        
        Envelope_DL_110x220mm,
        
        Envelope_Monarch_3point875x7point5in,
        
        Envelope_Windsor_3point875x8point875in,
        
        Executive_7point25x10point5in,
        
        Executive_Rotated_7point25x10point5in,
        
        Foolscap_8point5x13in,
        
        General_10x11in,
        
        General_10x13in,
        
        General_10x14in,
        
        General_10x15in,
        
        General_11x12in,
        
        General_11x14in,
        
        General_11x15in,
        
        General_11x19in,
        
        General_12x12in,
        
        General_12x14in,
        
        General_12x19in,
        
        General_3point5x5in,
        
        General_3x5in,
        
        General_4x12in,
        
        General_4x6in,
        
        General_4x8in,
        
        General_5x7in,
        
        General_5x8in,
        
        General_6x8in,
        
        General_7x9in,
        
        General_9x11in,
        
        Govt_Legal_8x13in,
        
        Govt_Letter_8x10in,
        
        Invoice_5point5x8point5in,
        
        ISO_A0_841x1189mm,
        
        ISO_A1_594x841mm,
        
        ISO_A2_420x594mm,
        
        ISO_A3_297x420mm,
        
        ISO_A4_210x297mm,
        
        ISO_A4_Rotated_210x297mm,
        
        ISO_A5_148x210mm,
        
        ISO_A5_Rotated_148x210mm,
        
        ISO_A6_105x148mm,
        
        ISO_A7_74x105mm,
        
        ISO_A8_52x74mm,
        
        ISO_A9_37x52mm,
        
        ISO_A10_26x37mm,
        
        ISO_B0_1000x1414mm,
        
        ISO_B1_707x1000mm,
        
        ISO_B2_500x707mm,
        
        ISO_B3_353x500mm,
        
        ISO_B4_250x353mm,
        
        ISO_B5_176x250mm,
        
        ISO_B6_125x176mm,
        
        ISO_B7_88x125mm,
        
        ISO_B8_62x88mm,
        
        ISO_B9_44x62mm,
        
        ISO_B10_31x44mm,
        
        ISO_C0_917x1297mm,
        
        ISO_C1_648x917mm,
        
        ISO_C2_458x648mm,
        
        ISO_C3_324x458mm,
        
        ISO_C4_229x324mm,
        
        ISO_C5_162x229mm,
        
        ISO_C6_114x162mm,
        
        ISO_C7_81x114mm,
        
        ISO_C8_57x81mm,
        
        ISO_C9_40x57mm,
        
        ISO_C10_28x40mm,
        
        JBusinessCard_55x91mm,
        
        JDoublePostcard_148x200mm,
        
        JDoublePostcard_Rotated_148x200mm,
        
        JIS_B0_1030x1456mm,
        
        JIS_B1_728x1030mm,
        
        JIS_B2_515x728mm,
        
        JIS_B3_364x515mm,
        
        JIS_B4_257x364mm,
        
        JIS_B5_182x257mm,
        
        JIS_B5_Rotated_182x257mm,
        
        JIS_B6_128x182mm,
        
        JIS_B7_91x128mm,
        
        JIS_B8_64x91mm,
        
        JIS_B9_45x64mm,
        
        JIS_B10_32x45mm,
        
        JIS_Chou3_120x235mm,
        
        JIS_Chou4_90x205mm,
        
        JIS_Exec_216x330mm,
        
        JIS_Kaku2_240x332mm,
        
        JPostcard_100x148mm,
        
        K16_184x260mm,
        
        K16_195x270mm,
        
        K16_197x273mm,
        
        K8_260x368mm,
        
        K8_270x390mm,
        
        K8_273x394mm,
        
        Legal_8point5x14in,
        
        LongScan_8point5x34in,
        
        Mutsugiri_203x254mm,
        
        Oficio_216x340mm,
        
        RA0_860x1220mm,
        
        RA1_610x860mm,
        
        RA2_430x610mm,
        
        RA3_305x430mm,
        
        RA4_215x305mm,
        
        SRA0_900x1280mm,
        
        SRA1_640x900mm,
        
        SRA2_450x640mm,
        
        SRA3_320x450mm,
        
        SRA4_225x320mm,
        
        Super_B_13x19in,
        
        Any,
        
        MatchOriginal,
        
        MixedLetterLegal,
        
        MixedLetterLedger,
        
        MixedA4A3,
        
        Custom,
        
        Other,
        
        Unknown,
        
        UnknownEnvelope,
        
        ISO_INDEXCARD_100x150mm,
        
        AnyCustom,
        
        // Oversize variants the product's paper-format mapping (001 HpTools) names; no member above
        // stands for them.
        IsoA1Plus,
        
        IsoA2Plus,
        
        IsoA4Plus,
        
        IsoA5Extra,
        
        NaLetterPlus,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/media/2014/06/26")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/media/2014/06/26")]
    public enum MediaTypeId {
        
        Bond,
        
        BrochureMatte,
        
        Cardstock_176to220g,
        
        CardstockGloss_176to220g,
        
        Color,
        
        CoverMatte,
        
        Envelope,
        
        ExtraHeavy_131to175g,
        
        ExtraHeavyGloss_131to175g,
        
        Heavy_111to130g,
        
        HeavyEnvelope,
        
        HeavyGloss_111to130g,
        
        HeavyRough,
        
        HPAdvancedPhoto,
        
        HPBrochureGloss_180g,
        
        HPBrochureMatte_180g,
        
        HPCoverMatte_200g,
        
        HPEcoFFICIENT,
        
        HPEverydayPhotoMatte,
        
        HPGloss_130g,
        
        HPGloss_160g,
        
        HPGloss_220g,
        
        HPMatte_90g,
        
        HPMatte_105g,
        
        HPMatte_120g,
        
        HPMatte_160g,
        
        HPMatteBrochureAndFlyer_180g,
        
        HPPhoto,
        
        HPPhotoPlus,
        
        HPPremiumInkjetTransparency,
        
        HPPremiumMatte_120g,
        
        HPSoftGloss_120g,
        
        HPTough,
        
        HPTrifoldGloss_160g,
        
        Intermediate_85to95g,
        
        Labels,
        
        Letterhead,
        
        Light_60to74g,
        
        Matte,
        
        Midweight_96to110g,
        
        MidweightGloss_96to110g,
        
        OpaqueFilm,
        
        Photo,
        
        Plain,
        
        PremiumInkjet,
        
        Preprinted,
        
        Prepunched,
        
        Recycled,
        
        Rough,
        
        ShelfEdgeLabels,
        
        Tab,
        
        ThickPlain,
        
        Transparency,
        
        Vellum,
        
        UserDefined1,
        
        UserDefined2,
        
        UserDefined3,
        
        UserDefined4,
        
        UserDefined5,
        
        UserDefined6,
        
        UserDefined7,
        
        UserDefined8,
        
        UserDefined9,
        
        UserDefined10,
        
        UserDefined11,
        
        UserDefined12,
        
        UserDefined13,
        
        UserDefined14,
        
        UserDefined15,
        
        UserDefined16,
        
        Any,
        
        Other,
        
        HPMatte_200g,
        
        LightBond,
        
        LightPaperboard,
        
        LightRough,
        
        Paperboard,
        
        Auto,
        
        HeavyBond,
        
        HeavyPaperboard,
        
        HPGlossyEdgeline180G,
    }
}
