/*
 * Sorts EVRELORObjectDTO items from the server into ClientObjectType values and decides which of
 * them to hide. GetClientObjectType looks up the object's Subtype first, falls back to its Type,
 * and lets ExtendedType refine a Dataset result. The lookup tables are static and shared by every
 * call. IsDossier is used both inside the subtype table and on its own, and ShouldBeHidden
 * combines the object's Hidden flag with a fixed set of object ids.
 */
using System;
using System.Collections.Generic;
using Workstation.Model.DTO;
using Workstation.Model.Enums;

namespace Workstation.Model.Extensions
{
    public static class EVRELORObjectExtensions
    {
        /// <summary>
        /// Fallback table keyed by the coarse ObjectType, used only when the Subtype has no entry.
        /// Each value is a function of the DTO so an entry could inspect the object, though these
        /// two ignore it.
        /// </summary>
        private static Dictionary<ObjectType, Func<EVRELORObjectDTO, ClientObjectType>> typeMappings = new Dictionary<ObjectType, Func<EVRELORObjectDTO, ClientObjectType>>()
        {
            {  ObjectType.ReportDefinition,  dto => ClientObjectType.Grid },
            {  ObjectType.Prompt,            dto => ClientObjectType.Prompt},
        };

        /// <summary>
        /// Primary table keyed by ObjectSubtype. Most entries return a constant, and
        /// ReportWritingDocument alone inspects the DTO, giving Dossier when IsDossier holds and
        /// ReportServicesDocument otherwise. Several subtypes share a result: ReportGraph and
        /// ReportGridandGraph both map to Chart, while ReportEmmaCube maps to Dataset and
        /// ReportEmmaCubeIRR maps to Cube.
        /// </summary>
        private static Dictionary<ObjectSubtype, Func<EVRELORObjectDTO, ClientObjectType>> subtypeMappings = new Dictionary<ObjectSubtype, Func<EVRELORObjectDTO, ClientObjectType>>()
        {
            {  ObjectSubtype.ReportGrid,                        (dto)=> ClientObjectType.Grid },
            {  ObjectSubtype.ReportGraph,                       (dto)=>ClientObjectType.Chart },
            {  ObjectSubtype.ReportGridandGraph,                (dto)=>ClientObjectType.Chart },
            {  ObjectSubtype.ReportCube,                        (dto)=> ClientObjectType.Cube },
            {  ObjectSubtype.ReportEmmaCube,                    (dto)=> ClientObjectType.Dataset },
            {  ObjectSubtype.ReportEmmaCubeIRR,                 (dto)=> ClientObjectType.Cube },
            {  ObjectSubtype.ReportWritingDocument,             dto =>  IsDossier(dto)? ClientObjectType.Dossier: ClientObjectType.ReportServicesDocument  },
            {  ObjectSubtype.Folder,                            dto => ClientObjectType.Folder},
            {  ObjectSubtype.MyPersonalObjectsFolder,           (dto) => ClientObjectType.MyPersonalObjectsFolder },
            {  ObjectSubtype.User,                              dto => ClientObjectType.User},
            {  ObjectSubtype.Group,                             dto => ClientObjectType.UserGroup},
            {  ObjectSubtype.SecurityRole,                      dto => ClientObjectType.SecurityRole},
            {  ObjectSubtype.HyperCard,                         dto => ClientObjectType.HyperCard},
            {  ObjectSubtype.Filter,                            dto => ClientObjectType.Filter},
            {  ObjectSubtype.Template,                          dto => ClientObjectType.Template},
            {  ObjectSubtype.DrillMap,                          dto => ClientObjectType.DrillMap},
            {  ObjectSubtype.Metric,                            dto => ClientObjectType.Metric},
            {  ObjectSubtype.SubtotalDefinition,                dto => ClientObjectType.Subtotal},
            {  ObjectSubtype.CustomGroup,                       dto => ClientObjectType.CustomGroup },
            {  ObjectSubtype.MetricTraining,                    dto => ClientObjectType.TrainingMetric },
            {  ObjectSubtype.Consolidation,                     dto => ClientObjectType.Consolidation },
            {  ObjectSubtype.ConsolidationElement,              dto => ClientObjectType.ConsolidationElement },
            {  ObjectSubtype.CommandManagerScriptPython,        dto=> ClientObjectType.PythonScript},
            {  ObjectSubtype.CommandManagerScriptJupyterNotebook,        dto=> ClientObjectType.JupyterNotebook},
            {  ObjectSubtype.Fact,                              dto => ClientObjectType.Fact },

        };
        /// <summary>
        /// Refinement table keyed by ExtendedType, applied only after the subtype table has
        /// produced Dataset.
        /// </summary>
        private static Dictionary<ExtendedType, Func<EVRELORObjectDTO, ClientObjectType>> extendedTypeMappings = new Dictionary<ExtendedType, Func<EVRELORObjectDTO, ClientObjectType>>()
        {
            {  ExtendedType.DssXmlExtendedTypeDataImportSpark,                    (dto)=> ClientObjectType.AppSchemaCube }
        };

       /// <summary>
       /// Set of object ids that ShouldBeHidden always hides. Only key presence is tested, so the
       /// true values carry no meaning. Keys use the default case-sensitive string comparer, so an
       /// id must match exactly, including upper case.
       /// </summary>
       private static Dictionary<string, bool> _objectIdsToFilter = new Dictionary<string, bool>()
        {
            {"52576385422A3F9F174B97BE6E361116", true },
            {"4802DE4C4C18F434C75BFA84EC8A5E4B", true },
            {"33FE7B9642394241A436ED81A31C91BB", true },
            {"8921DE9C408EF1B4D776A3A6E0AC2D0F", true },
            {"2E4E44284E1D358E886029A790502A82", true },
            {"5CF40238425FA1A251ACF9925F846B62", true },
            {"E44B880748568EA00393E1BB3ED262D0", true },
            {"4B75EA04422234A58C6FF0B1F9857AE4", true },
            {"CF34F10547F441E4BB92A7A654ED4466", true },
            {"176B047B443EB412282B258A3BF18A75", true },
            {"1FADAD67499EC248C3145F92E04EE076", true },
            {"DC34CBDD4DB77952611647B6CB30BA94", true },
            {"21187A6B4AFCFFE7E54D0C95B5435D0F", true },
            {"196483194ED2DF4AF9423C9FFA7F3785", true },
            {"BBC6628F4A4723F843FB54A25F9C85DB", true },
            {"8154998B41AE3328BBB70692605904E4", true },
            {"036C946741BB821F9DE3BE82C19FA45A", true },
            {"24C6A93740053621A3A9FFBE66D51F98", true },
            {"F2D2812C4268080B244F84ADA9B28A95", true },
            {"79B8D67B4315A33F7E209BB216DE3C21", true },
            {"CB4B0C3141BE43A1DD0ED497135A8C89", true },
            {"B3EE70C64F29BCA037148AAB9249D083", true },
            {"E5F3F5914BC1E973AE03119035D14FA1", true },
            {"5FEBB5FC40A357CF5E7DA2BFAB42180F", true },
            {"B5108B15406776EF0A4EBD81DA090982", true },
            {"3AF2BFB546D45A3A779FDFAA00DF162D", true },
            {"11212306478E3C366B04B09441E17B64", true },
            {"689EFFA04A50FF66D47784A0181043CE", true },
            {"A2E990E9493E3319526663A8FAD998A5", true },
            {"A61B85F4485D3B953003B195E58B5138", true },
            {"05B202B9999F4C1AB960DA6208CADF3D", true },
            {"EB92485A4ED942FEDBFF4EA117FD22D5", true },
            {"DB8D5B064BBE3C24F541DAA81A507FDC", true },
            {"1ADEAA2C4754E2DE5DFEC08022DAFDC6", true },
            {"429DFDDDA7BC405E918695F9B9634F75", true },
            {"EFDD8F7246144AD6B39537C3B50E5E75", true },
            {"4B43EC5548911FC01AF5D3ACE3F16256", true },
            {"25F05A1D42E87E4160429F810396F5FD", true },
            {"069060E64DF0382A36D9C19C3AAD5D0B", true },
            {"4CD0810743A429E9CB15C4AAD730567A", true },
            {"F83BDB864E317CB6233D8C957C8949BC", true },
            {"51E9FDA44C6DB88063B3A0BFBAA67289", true },
            {"E372452D4C17F6F80373D88D0AA3B473", true },
            {"F1CFE8284EAA8370D99AB09F1B91A4DA", true },
            {"ED9283EA49812F07861681B05E6398C4", true },
            {"F18FB06F4E49B8CC760E849281BDA9A4", true },
            {"15175D0845CB8E730A8D828CEABC5145", true },
            {"D4BD9A724ED7462AAD5027ADE5793438", true },
            {"B602F80647F25CBC1995C990712A588E", true },
            {"0093522E47D354E31F19858FFE0C7C13", true },
            {"ABDDB3CB458909178BEF5F83E93E5954", true },
            {"0604563C45253AAF11690E8B78D7125F", true },
            {"6B253F8045520328B3E98BADF4FCA7A0", true },
            {"5F58C77F424D6A58A09A3E9502F229BE", true },
            {"D20FD2504386263305BBCB91AC157B36", true },
            {"9031CC614C0EEEE8DBF485BEFBF0A1DD", true },
            {"29F540834173D25AE1F730B789100216", true },
            {"F269FF2A42F7C6A3787023AC4877A468", true },
            {"C5EF352E49F7983A9C3E4D8435AFE209", true },
            {"612F9F6948050B2415F0E8A5D0DA45DA", true },
            {"9EB191B54771ACA3E8D0679B30538E39", true },
            {"933BC42947828BD2BC1629B914B9C9F5", true },
            {"1BF6851F42DC4CF34F82BB9E975F44C3", true },
            {"CD0FC6784EAA7F761888668F9DD625E2", true },
            {"09B362B8461C59F627122EA7685C83FA", true },
            {"66732AD8401ED1A0FE5A35B1BA69AF26", true },
            {"7314B018426B77A610FA5CB287C98716", true },
            {"650110904B002AA4629E32B8A801DF6B", true },
            {"8B6D0B7D42B9B38621C5AF8A1DDC8FB1", true },
            {"AD62A42741941182425A7C9F25355FD0", true },
            {"71E4A125463A556531A71E8428D678E1", true },
            {"4186A0C74AC59879271BBEA8978406F2", true },
            {"FF8C2BBC3C8F40F4B4E76EC01E8E94B0", true },
            {"E25785B74325E3EE3BADED9FE1E39C6D", true },
            {"1CA52AD3457AE87E119DD8BDA96575A1", true },
            {"ED9A2876489DD0CE0A68909A2ADABBB4", true },
            {"B4C4E23F41C706D0ACE686BC899CE7FB", true },
            {"A870759B45A96F50AB22868163FCB3E9", true },
            {"B75A1FAA4AE27C68D0DDABA20441B1F7", true },
            {"7487AE3D4770B0B831FEFF98B8112C39", true }

        };

        /// <summary>
        /// A null dto throws NullReferenceException at the first Subtype read.
        /// </summary>
        public static ClientObjectType GetClientObjectType(this EVRELORObjectDTO dto)
        {
            // Subtype wins over Type: an object whose Subtype is ReportGrid maps to Grid here and
            // never reaches the ObjectType table.
            if (subtypeMappings.ContainsKey(dto.Subtype))
            {
                var objectType = subtypeMappings[dto.Subtype].Invoke(dto);
                // Only a Dataset result is refined. For example, Subtype ReportEmmaCube gives
                // Dataset; with ExtendedType DssXmlExtendedTypeDataImportSpark this returns
                // AppSchemaCube, and with any other ExtendedType it stays Dataset.
                // ReportEmmaCubeIRR gives Cube and is never checked against ExtendedType.
                if(objectType == ClientObjectType.Dataset && extendedTypeMappings.ContainsKey(dto.ExtendedType))
                {
                    return extendedTypeMappings[dto.ExtendedType].Invoke(dto);
                }
                return objectType;
            }
            // Reached only for subtypes absent from the subtype table; an unlisted subtype whose
            // Type is Prompt still yields Prompt.
            if (typeMappings.ContainsKey(dto.Type))
            {
                return typeMappings[dto.Type].Invoke(dto);
            }
            // Objects that match neither table get Default rather than an error.
            return ClientObjectType.Default;
        }

        /// <summary>
        /// A document counts as a dossier only when its Subtype is ReportWritingDocument and its
        /// default view-media bits equal Analysis or HTML5.
        /// </summary>
        public static bool IsDossier(this EVRELORObjectDTO evrelorDTO)
        {
            // The null-conditional read makes a null argument compare as not equal, so null
            // returns false instead of throwing.
            if (evrelorDTO?.Subtype != ObjectSubtype.ReportWritingDocument)
            {
                return false;
            }
            // Masking with DefaultMask keeps only the bits inside the mask, so other flags set in
            // ViewMedia do not affect the comparison below.
            var viewmedia = evrelorDTO.ViewMedia & ViewMedia.DefaultMask;
            return viewmedia == ViewMedia.Analysis || viewmedia == ViewMedia.HTML5;
        }

        /// <summary>
        /// Hides an object when the server marks it Hidden or when its Id is in the fixed id set.
        /// </summary>
        public static bool ShouldBeHidden(this EVRELORObjectDTO evrelorObj)
        {
            // Hidden is checked first and short-circuits. When it is false, a null Id makes
            // ContainsKey throw ArgumentNullException, and a null object throws before either
            // check.
            return evrelorObj.Hidden || _objectIdsToFilter.ContainsKey(evrelorObj.Id);
        }
    }
}
