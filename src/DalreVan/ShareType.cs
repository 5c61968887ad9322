/*
 * Enumerates four share targets, one value per social service.
 */
using UnityEngine;
using DalreVan;

namespace DalreVan
{
	public enum ShareType
	{
		Facebook, Twitter, SinaWeibo, TencentWeibo
	}
}
