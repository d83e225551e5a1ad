/*
 * Serializable XML-attribute record of a seated passenger's chair, passenger number, and cloth,
 * hair and accessory strings.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class HF_PassengerPlace {
    [XmlAttribute]
    public int ChairId;

    [XmlAttribute]
    public int PassengerNumber;

    [XmlAttribute]
    public string Cloth;

    [XmlAttribute]
    public string Hair;

    [XmlAttribute]
    public string Acc;
}
