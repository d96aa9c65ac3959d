/*
 * Eight header lines and three footer lines, all settable strings named header1 to header8 and
 * footer1 to footer3.
 */
using System;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;
using quaravan.Core.DB.NestedBson;
namespace quaravan.Core.DB.Terminal {
	public interface IHeaderFooter {
		String	header1		{get; set; }
		String	header2		{get; set; }
		String	header3		{get; set;}
		String	header4		{get; set; }
		String	header5		{get; set; }
		String	header6		{get; set; }
		String	header7		{get; set;}
		String	header8		{get; set; }
		String	footer1		{get; set; }
		String	footer2		{get; set; }
		String	footer3		{get; set;}
	}
}
