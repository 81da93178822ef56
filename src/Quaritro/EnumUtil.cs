/*
 * Enum helpers that turn names or numbers into values, list all values, and read Description
 * attributes. Parse failures are logged and return default(T) instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.ComponentModel;

namespace Quaritro
{
	/// <summary>
	/// Enumに関するユーティリティクラス
	/// </summary>
	public static class EnumUtil
	{
		/// <summary>
		/// enumの名前の文字列から該当する列挙型を返す
		/// </summary>
		public static T Parse<T>( string enumValueName )
		{
			try
			{
				// Enum.Parse here is case-sensitive and also accepts numeric strings such as "2".
				return (T) Enum.Parse( typeof(T) ,enumValueName );
			} catch {
				Debug.LogWarning( string.Format( "文字列\"{0}\"を{1}としてパースできませんでした." , enumValueName , typeof(T).Name ));
				return default(T);
			}
		}

		/// <summary>
		/// 数値から該当する列挙型を返す
		/// </summary>
		public static T IntToEnum<T>( int number ) where T : struct , IComparable, IFormattable, IConvertible
		{
			try
			{
				return (T)Enum.ToObject( typeof(T) ,number );
			} catch {
				Debug.LogWarning( string.Format( "定義を超えた数値\"{0}\"が渡されたため{1}に変換できませんでした." , number , typeof(T).Name ));
				return default(T);
			}
		}

		/// <summary>
		/// enumの値の一覧を取得する
		/// </summary>
		public static List<T> GetValues<T>() { 
			// Values come in the order Enum.GetValues gives, sorted by underlying value.
			return Enum.GetValues(typeof(T)).Cast<T>().ToList();
		} 

		/// <summary>
		/// enumのDescription属性の値を取得する
		/// </summary>
		public static string GetDescription<TEnum>(TEnum enumValue)
		{
			var type = typeof(TEnum);
			var name = Enum.GetName(type, enumValue);
			var fieldInfo = type.GetField(name);
			var descriptionAttribute =
				(DescriptionAttribute)
				Attribute.GetCustomAttribute(fieldInfo, typeof(DescriptionAttribute));

			// Unlike the parse helpers, a missing attribute throws instead of returning a
			// fallback.
			if(descriptionAttribute == null)
			{
				throw new Exception("DescriptionAttribute not found for: " + enumValue);
			}
			return descriptionAttribute.Description;
		}
	}
}
