/*
 * Serializes data-contract objects to JSON text, and defines the vertical product contract types
 * used with it. Convert builds a DataContractJsonSerializer for the given type, writes the object
 * into a memory stream, rewinds the stream and reads the text back as a string. Each member's JSON
 * name equals its property name, and only members marked DataMember are written. Several types
 * pair their data with Error and Message members. objVerticalProductAllInfo nests the master,
 * category, HSN and drug list types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Web;

public class DataContractToJson
{
    /// <summary>
    /// The type argument decides which contract is written. obj should be an instance of that type,
    /// since the serializer is built for it alone.
    /// </summary>
    public string Convert(object obj, Type type)
    {
        DataContractJsonSerializer serializer = new DataContractJsonSerializer(type);
        MemoryStream memoryStream = new MemoryStream();

        //serialize
        serializer.WriteObject(memoryStream, obj);

        // Rewinding is required: after WriteObject the position is at the end, so ReadToEnd would
        // return an empty string.
        memoryStream.Position = 0;
        StreamReader streamReader = new StreamReader(memoryStream);

        string jsonString = streamReader.ReadToEnd();
        // This is the Json string.
        return jsonString;
    }
}

#region VERTICAL PRODUCT TYPE
/// <summary>
/// Holds one product type's id and name, plus Error and Message. vpt_id is a float while vpt_vm_id
/// is an int.
/// </summary>
[DataContract]
public class objVerticalProductType
{
    [DataMember(Name = "vpt_vm_id")]
    public int vpt_vm_id { get; set; }

    [DataMember(Name = "vpt_id")]
    public float vpt_id { get; set; }

    [DataMember(Name = "vpt_name")]
    public string vpt_name { get; set; }

    [DataMember(Name = "Error")]
    public Boolean Error { get; set; }

    [DataMember(Name = "Message")]
    public string Message { get; set; }
}

/// <summary>
/// Groups a manufacturer list under one vpt_id. A null list is written as JSON null, not as an
/// empty array.
/// </summary>
[DataContract]
public class objVerticalProductMFRData
{
    [DataMember(Name = "vpt_id")]
    public float vpt_id { get; set; }

    [DataMember(Name = "VerticalProductMFRList")]
    public List<objVerticalProductMFRList> VerticalProductMFRList { get; set; }

    [DataMember(Name = "Error")]
    public Boolean Error { get; set; }

    [DataMember(Name = "Message")]
    public string Message { get; set; }
}

[DataContract]
public class objVerticalProductMFRList
{
    [DataMember(Name = "vpmm_code")]
    public Int64 vpmm_code { get; set; }

    [DataMember(Name = "vpmm_name")]
    public string vpmm_name { get; set; }

    [DataMember(Name = "vpmm_short_name")]
    public string vpmm_short_name { get; set; }

    [DataMember(Name = "Error")]
    public Boolean Error { get; set; }

    [DataMember(Name = "Message")]
    public string Message { get; set; }
}

/// <summary>
/// Combines the scalar members vpt_id, vpmm_code and ProductLikeString with four lists whose
/// element types are defined in this file. Each list is serialized as a JSON array of those
/// objects.
/// </summary>
[DataContract]
public class objVerticalProductAllInfo
{
    [DataMember(Name = "vpt_id")]
    public float vpt_id { get; set; }

    [DataMember(Name = "vpmm_code")]
    public Int64 vpmm_code { get; set; }

    [DataMember(Name = "ProductLikeString")]
    public string ProductLikeString { get; set; }

    [DataMember(Name = "VerticalProductMasterList")]
    public List<objVerticalProductMasterList> VerticalProductMasterList { get; set; }

    [DataMember(Name = "VerticalProductCategoryList")]
    public List<objVerticalProductCategoryList> VerticalProductCategoryList { get; set; }

    [DataMember(Name = "VerticalProductHSNList")]
    public List<objVerticalProductHSNList> VerticalProductHSNList { get; set; }

    [DataMember(Name = "VerticalProductDrugList")]
    public List<objVerticalProductDrugList> VerticalProductDrugList { get; set; }

    [DataMember(Name = "Error")]
    public Boolean Error { get; set; }

    [DataMember(Name = "Message")]
    public string Message { get; set; }
}

[DataContract]
public class objVerticalProductCategoryList
{
    [DataMember(Name = "vpcm_code")]
    public Int64 vpcm_code { get; set; }

    [DataMember(Name = "vpcm_name")]
    public string vpcm_name { get; set; }
}

/// <summary>
/// The widest record here. Its codes are Int32, while the category and manufacturer list types use
/// Int64 codes. Values read into vpm_catcode or vpm_mfrcode must therefore fit in 32 bits.
/// </summary>
[DataContract]
public class objVerticalProductMasterList
{
    [DataMember(Name = "vpm_code")]
    public Int64 vpm_code { get; set; }

    [DataMember(Name = "vpm_name")]
    public string vpm_name { get; set; }

    [DataMember(Name = "vpm_drugname")]
    public string vpm_drugname { get; set; }

    [DataMember(Name = "vpm_pack")]
    public string vpm_pack { get; set; }

    [DataMember(Name = "vpm_boxunit")]
    public Int32 vpm_boxunit { get; set; }

    [DataMember(Name = "vpm_baseunit")]
    public Int32 vpm_baseunit { get; set; }

    [DataMember(Name = "vpm_weightperunit")]
    public float vpm_weightperunit { get; set; }

    [DataMember(Name = "vpm_kom")]
    public string vpm_kom { get; set; }

    [DataMember(Name = "vpm_scheduletype")]
    public Int32 vpm_scheduletype { get; set; }

    [DataMember(Name = "vpm_catcode")]
    public Int32 vpm_catcode { get; set; }

    [DataMember(Name = "vpm_mfrcode")]
    public Int32 vpm_mfrcode { get; set; }

    [DataMember(Name = "vpm_mfrshortname")]
    public string vpm_mfrshortname { get; set; }
        
    [DataMember(Name = "vpm_mfrname")]
    public string vpm_mfrname { get; set; }

    [DataMember(Name = "vpm_hsncode")]
    public Int32 vpm_hsncode { get; set; }

    [DataMember(Name = "vpm_drugid")]
    public string vpm_drugid { get; set; }

    [DataMember(Name = "vpm_rackid")]
    public Int32 vpm_rackid { get; set; }
}

/// <summary>
/// vphm_ids is a single string placed next to the list of HSN records. This type does not define
/// its format.
/// </summary>
[DataContract]
public class objVerticalProductHSNData
{
    [DataMember(Name = "vphm_ids")]
    public string vphm_ids { get; set; }

    [DataMember(Name = "VerticalProductHSNList")]
    public List<objVerticalProductHSNList> VerticalProductHSNList { get; set; }

    [DataMember(Name = "Error")]
    public Boolean Error { get; set; }

    [DataMember(Name = "Message")]
    public string Message { get; set; }
}

[DataContract]
public class objVerticalProductHSNList
{
    [DataMember(Name = "vphm_areaid")]
    public Int32 vphm_areaid { get; set; }

    [DataMember(Name = "vphm_id")]
    public Int32 vphm_id { get; set; }

    [DataMember(Name = "vphm_code")]
    public string vphm_code { get; set; }

    [DataMember(Name = "vphm_desc")]
    public string vphm_desc { get; set; }

    /// <summary>
    /// vphm_taxrate is a float, so a JSON rate such as 12.5 keeps its fraction, while vphm_taxcode
    /// and vphm_type are integers.
    /// </summary>
    [DataMember(Name = "vphm_taxrate")]
    public float vphm_taxrate { get; set; }


    [DataMember(Name = "vphm_taxcode")]
    public Int32 vphm_taxcode { get; set; }


    [DataMember(Name = "vphm_type")]
    public Int32 vphm_type { get; set; }
}

/// <summary>
/// Has the same shape as objVerticalProductHSNData: an id string, a list, and Error and Message.
/// </summary>
[DataContract]
public class objVerticalProductDrugData
{
    [DataMember(Name = "vpdm_ids")]
    public string vpdm_ids { get; set; }

    [DataMember(Name = "VerticalProductDrugList")]
    public List<objVerticalProductDrugList> VerticalProductDrugList { get; set; }

    [DataMember(Name = "Error")]
    public Boolean Error { get; set; }

    [DataMember(Name = "Message")]
    public string Message { get; set; }
}

[DataContract]
public class objVerticalProductDrugList
{
    [DataMember(Name = "vpdm_id")]
    public Int32 vpdm_id { get; set; }

    [DataMember(Name = "vpdm_name")]
    public string vpdm_name { get; set; }

    /// <summary>
    /// vpdm_scheduletype is a float, whereas vpm_scheduletype in objVerticalProductMasterList is
    /// Int32, so the two serialize as different JSON number forms.
    /// </summary>
    [DataMember(Name = "vpdm_scheduletype")]
    public float vpdm_scheduletype { get; set; }

}
#endregion
