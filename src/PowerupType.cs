/*
 * Power-up kinds, numbered implicitly from zero, with rocket as zero.
 */
using UnityEngine;
using System.Security.Cryptography;
using Core.BinarySerializer;

public enum PowerupType {
	rocket,
	cargoNetOnly,
	freezetime
}
