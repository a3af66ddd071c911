// Auto-generated Luban config data

namespace cfg
{
    using Luban;

    // Data definition for 本地化

    // type: localization
    public sealed class Localization : Luban.BeanBase
    {
        /// <summary>
        /// Every column is readonly and set once by the constructor from a required JSON string
        /// field; the trailing comments name each column's language.
        /// </summary>
        public readonly string Key; // key in 原文文件
        public readonly string ZhCn; // 简体中文
        public readonly string En; // 英语
        public readonly string ZhT; // 繁体中文
        public readonly string Ja; // 日语
        public readonly string Ko; // 한국어
        public readonly string EsEs; // 西班牙语（西班牙）
        public readonly string EsLa; // 西班牙语（拉丁）
        public readonly string Fr; // 法语
        public readonly string Ru; // 俄语
        public readonly string PtPt; // 葡萄牙语（葡萄牙）
        public readonly string PtBr; // 葡萄牙语（巴西）
        public readonly string De; // 德语
        public readonly string Vi; // 越南语
        public readonly string It; // 意大利语
        public readonly string Th; // 泰语
        public readonly string Pl; // 波兰语
        public readonly string Tr; // 土耳其
        public readonly string Nl; // 荷兰语
        public readonly string Ar; // 阿拉伯
        public readonly string Id; // 印尼语
        public readonly string Cs; // 捷克语
        public readonly string Hu; // 匈牙利语
        public readonly string Ro; // 罗马尼亚语
        public readonly string Sv; // 瑞典语
        public readonly string Fi; // 芬兰语
        public readonly string Da; // 丹麦语
        public readonly string No; // 挪威语
        public readonly string Uk; // 乌克兰
        public readonly string Bg; // 保加利亚语
        public readonly string El; // 希腊语
        public readonly string Ms; // 马来语
        
        /// <summary>
        /// A fixed id that GetTypeId reports for every instance of this bean type.
        /// </summary>
        public const int __ID__ = -647685447;
        public override int GetTypeId() => __ID__;

        /// <summary>
        /// Reads 32 columns in a fixed order, each from a lower-case snake_case JSON field such as
        /// zh_cn or pt_br. The first field that is not a JSON string throws SerializationException,
        /// and no object is produced.
        /// </summary>
        public Localization(SimpleJSON.JSONNode _buf)
        {
            // The IsString test rejects numbers, booleans, null, arrays and objects. An empty
            // string passes, so a blank translation loads as an empty column.
            if(!_buf["key"].IsString) { throw new Luban.SerializationException(); }  Key = _buf["key"];
            // The assignment turns the JSONNode into a string through SimpleJSON's implicit
            // conversion.
            if(!_buf["zh_cn"].IsString) { throw new Luban.SerializationException(); }  ZhCn = _buf["zh_cn"];
            if(!_buf["en"].IsString) { throw new Luban.SerializationException(); }  En = _buf["en"];
            if(!_buf["zh_t"].IsString) { throw new Luban.SerializationException(); }  ZhT = _buf["zh_t"];
            if(!_buf["ja"].IsString) { throw new Luban.SerializationException(); }  Ja = _buf["ja"];
            if(!_buf["ko"].IsString) { throw new Luban.SerializationException(); }  Ko = _buf["ko"];
            // Regional variants are separate columns, so es_es and es_la must both be strings.
            if(!_buf["es_es"].IsString) { throw new Luban.SerializationException(); }  EsEs = _buf["es_es"];
            if(!_buf["es_la"].IsString) { throw new Luban.SerializationException(); }  EsLa = _buf["es_la"];
            if(!_buf["fr"].IsString) { throw new Luban.SerializationException(); }  Fr = _buf["fr"];
            if(!_buf["ru"].IsString) { throw new Luban.SerializationException(); }  Ru = _buf["ru"];
            if(!_buf["pt_pt"].IsString) { throw new Luban.SerializationException(); }  PtPt = _buf["pt_pt"];
            if(!_buf["pt_br"].IsString) { throw new Luban.SerializationException(); }  PtBr = _buf["pt_br"];
            if(!_buf["de"].IsString) { throw new Luban.SerializationException(); }  De = _buf["de"];
            if(!_buf["vi"].IsString) { throw new Luban.SerializationException(); }  Vi = _buf["vi"];
            if(!_buf["it"].IsString) { throw new Luban.SerializationException(); }  It = _buf["it"];
            if(!_buf["th"].IsString) { throw new Luban.SerializationException(); }  Th = _buf["th"];
            if(!_buf["pl"].IsString) { throw new Luban.SerializationException(); }  Pl = _buf["pl"];
            if(!_buf["tr"].IsString) { throw new Luban.SerializationException(); }  Tr = _buf["tr"];
            if(!_buf["nl"].IsString) { throw new Luban.SerializationException(); }  Nl = _buf["nl"];
            if(!_buf["ar"].IsString) { throw new Luban.SerializationException(); }  Ar = _buf["ar"];
            // The JSON field id fills Id, one of the language columns; row lookup uses Key, not
            // this field.
            if(!_buf["id"].IsString) { throw new Luban.SerializationException(); }  Id = _buf["id"];
            if(!_buf["cs"].IsString) { throw new Luban.SerializationException(); }  Cs = _buf["cs"];
            if(!_buf["hu"].IsString) { throw new Luban.SerializationException(); }  Hu = _buf["hu"];
            if(!_buf["ro"].IsString) { throw new Luban.SerializationException(); }  Ro = _buf["ro"];
            if(!_buf["sv"].IsString) { throw new Luban.SerializationException(); }  Sv = _buf["sv"];
            if(!_buf["fi"].IsString) { throw new Luban.SerializationException(); }  Fi = _buf["fi"];
            if(!_buf["da"].IsString) { throw new Luban.SerializationException(); }  Da = _buf["da"];
            // The field named no is an ordinary JSON key here and is read like every other column.
            if(!_buf["no"].IsString) { throw new Luban.SerializationException(); }  No = _buf["no"];
            if(!_buf["uk"].IsString) { throw new Luban.SerializationException(); }  Uk = _buf["uk"];
            if(!_buf["bg"].IsString) { throw new Luban.SerializationException(); }  Bg = _buf["bg"];
            if(!_buf["el"].IsString) { throw new Luban.SerializationException(); }  El = _buf["el"];
            if(!_buf["ms"].IsString) { throw new Luban.SerializationException(); }  Ms = _buf["ms"];
        }

        /// <summary>
        /// This static factory is what LocalizationKey calls for each row; it only forwards to the
        /// constructor and throws the same exceptions.
        /// </summary>
        public static Localization DeserializeLocalization(SimpleJSON.JSONNode _buf)
        {
            return new Localization(_buf);
        }
        /// <summary>
        /// Left empty because this bean holds only strings, so the table-wide ResolveRef pass has
        /// nothing to fill in here.
        /// </summary>
        public void ResolveRef(Tables tables)
        {
        }

        /// <summary>
        /// Joins every column as name:value pairs in declaration order, using camel-case names that
        /// differ from the JSON field names; a null column prints as nothing. For key a, zhCn b and
        /// en c, the output starts "{ key:a,zhCn:b,en:c," and ends ",}" because the ms pair also
        /// adds a comma.
        /// </summary>
        public override string ToString()
        {
            return "{ "
            + "key:" + Key + ","
            + "zhCn:" + ZhCn + ","
            + "en:" + En + ","
            + "zhT:" + ZhT + ","
            + "ja:" + Ja + ","
            + "ko:" + Ko + ","
            + "esEs:" + EsEs + ","
            + "esLa:" + EsLa + ","
            + "fr:" + Fr + ","
            + "ru:" + Ru + ","
            + "ptPt:" + PtPt + ","
            + "ptBr:" + PtBr + ","
            + "de:" + De + ","
            + "vi:" + Vi + ","
            + "it:" + It + ","
            + "th:" + Th + ","
            + "pl:" + Pl + ","
            + "tr:" + Tr + ","
            + "nl:" + Nl + ","
            + "ar:" + Ar + ","
            + "id:" + Id + ","
            + "cs:" + Cs + ","
            + "hu:" + Hu + ","
            + "ro:" + Ro + ","
            + "sv:" + Sv + ","
            + "fi:" + Fi + ","
            + "da:" + Da + ","
            + "no:" + No + ","
            + "uk:" + Uk + ","
            + "bg:" + Bg + ","
            + "el:" + El + ","
            + "ms:" + Ms + ","
            + "}";
        }
    }
}
