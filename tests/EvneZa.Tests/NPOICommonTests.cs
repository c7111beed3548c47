/*
 * Tests NPOICommon's Excel export and import on real NPOI workbooks. Lists of UserModel are
 * written to .xlsx bytes, streams or workbooks, then opened again and read cell by cell; written
 * files also come back as objects through an IFormFile. A dictionary maps property names to header
 * text, and the tests fix column order, empty cells for nulls, merging of equal values, format
 * choice by file name, and flag filtering in HashDictionary.
 */
using EvneZa.Core.Commom;
using EvneZa.Core.Model;
using Microsoft.AspNetCore.Http;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace EvneZa.Tests
{
    public class NPOICommonTests
    {
        /// <summary>
        /// Has only an int Gender, so importing into it shows that a non-nullable property gets 0
        /// from an empty cell, and that a dictionary key with no matching property is passed over.
        /// </summary>
        private class Counted
        {
            public int Gender { get; set; }
        }

        /// <summary>
        /// Carol has no Gender, which gives the null value; Alice and Bob share Sales, so merging
        /// OrganizeName spans the two of them.
        /// </summary>
        private static List<object> Users()
        {
            return new List<object>
            {
                new UserModel { Account = "alice", Name = "Alice", OrganizeName = "Sales", Gender = 1 },
                new UserModel { Account = "bob", Name = "Bob", OrganizeName = "Sales", Gender = 2 },
                new UserModel { Account = "carol", Name = "Carol", OrganizeName = "IT" }
            };
        }

        /// <summary>
        /// Reads rows 0 to LastRowNum (zero-based, hence +1) and cells below LastCellNum (already
        /// one past the last) as text. A missing cell reads as null, and StringCellValue throws on
        /// a numeric cell, so the asserts also prove that the values read were written as strings.
        /// </summary>
        private static string[][] Cells(ISheet sheet)
        {
            return Enumerable.Range(0, sheet.LastRowNum + 1)
                .Select(r => Enumerable.Range(0, sheet.GetRow(r).LastCellNum).Select(c => sheet.GetRow(r).GetCell(c)?.StringCellValue).ToArray())
                .ToArray();
        }

        /// <summary>
        /// Wraps the bytes as an upload field named file; the tests vary the file name's extension
        /// to pick the format.
        /// </summary>
        private static IFormFile File(byte[] bytes, string fileName)
        {
            return new FormFile(new MemoryStream(bytes), 0, bytes.Length, "file", fileName);
        }

        [Fact]
        public void MultiSheetExportHeadsEveryPropertyOverItsValues()
        {
            // Two lists give two sheets. Row 0 holds every property name in reflection order, so
            // data row n is cells[n].
            byte[] bytes = NPOICommon.Instance.ToByte(Users(), Users().Take(1).ToList());
            XSSFWorkbook book = new XSSFWorkbook(new MemoryStream(bytes));
            Assert.Equal(2, book.NumberOfSheets);
            Assert.Equal("Sheet2", book.GetSheetName(1));
            string[][] cells = Cells(book.GetSheet("Sheet1"));
            Assert.Equal(typeof(UserModel).GetProperties().Select(p => p.Name), cells[0]);
            Assert.Equal("bob", cells[2][Array.IndexOf(cells[0], "Account")]);
            Assert.Equal("IT", cells[3][Array.IndexOf(cells[0], "OrganizeName")]);
            // Carol's null Gender is written as an empty text cell rather than left missing.
            Assert.Equal("", cells[3][Array.IndexOf(cells[0], "Gender")]);
        }

        [Fact]
        public void ExportWithKeysPutsEachHeaderOverItsValuesAndMerges()
        {
            Dictionary<string, string> dic = new Dictionary<string, string> { { "Name", "姓名" }, { "Account", "账号" }, { "OrganizeName", "部门" } };
            // Only dictionary columns are written, in dictionary order. Merging OrganizeName joins
            // the two Sales cells in column C, sheet rows 2 to 3, while Carol's IT stays alone.
            byte[] bytes = NPOICommon.Instance.ToByte(Users(), dic, new List<string> { "OrganizeName" });
            ISheet sheet = new XSSFWorkbook(new MemoryStream(bytes)).GetSheetAt(0);
            string[][] cells = Cells(sheet);
            Assert.Equal(new[] { "姓名", "账号", "部门" }, cells[0]);
            Assert.Equal(new[] { "Alice", "alice", "Sales" }, cells[1]);
            Assert.Equal(new[] { "Carol", "carol", "IT" }, cells[3]);
            CellRangeAddress merged = Assert.Single(sheet.MergedRegions);
            Assert.Equal("C2:C3", merged.FormatAsString());
        }

        [Fact]
        public void HiddenStreamPutsDicColumnsFirstThenTheOthers()
        {
            Dictionary<string, string> dic = new Dictionary<string, string> { { "Name", "姓名" }, { "Account", "账号" } };
            using MemoryStream stream = NPOICommon.Instance.ToMemoryStream(Users(), dic, true);
            string[][] cells = Cells(new XSSFWorkbook(stream).GetSheetAt(0));
            string[] others = typeof(UserModel).GetProperties().Select(p => p.Name).Where(n => !dic.ContainsKey(n)).ToArray();
            Assert.Equal(new[] { "姓名", "账号" }.Concat(others), cells[0]);
            Assert.Equal("Bob", cells[2][0]);
            Assert.Equal("bob", cells[2][1]);
            Assert.Equal("2", cells[2][Array.IndexOf(cells[0], "Gender")]);
            Assert.Equal("IT", cells[3][Array.IndexOf(cells[0], "OrganizeName")]);
            // A null dictionary with the flag gives every property name as a header.
            Assert.Equal(typeof(UserModel).GetProperties().Select(p => p.Name), Cells(NPOICommon.Instance.ToWorkbook(Users(), null, true).GetSheetAt(0))[0]);
            dic.Add("Missing", "缺少");
            // Without the flag, only dictionary keys become columns, and a key with no matching
            // property yields an empty cell.
            Assert.Equal(new[] { "Bob", "bob", "" }, Cells(NPOICommon.Instance.ToWorkbook(Users(), dic).GetSheetAt(0))[2]);
        }

        [Fact]
        public void ImportReadsBackAccountAndNullableGender()
        {
            Dictionary<string, string> dic = new Dictionary<string, string> { { "Account", "账号" }, { "Gender", "性别" } };
            byte[] bytes = NPOICommon.Instance.ToByte(Users(), dic);
            // The import maps header text back to properties through the same dictionary used for
            // the export.
            List<UserModel> users = NPOICommon.Instance.IFormFileToEntitys<UserModel>(File(bytes, "users.xlsx"), dic);
            Assert.Equal(new[] { "alice", "bob", "carol" }, users.Select(u => u.Account));
            // Carol's empty Gender cell comes back as null for int?, and on the next line as 0 for
            // Counted's plain int.
            Assert.Equal(new int?[] { 1, 2, null }, users.Select(u => u.Gender));
            Assert.Equal(new[] { 1, 2, 0 }, NPOICommon.Instance.IFormFileToEntitys<Counted>(File(bytes, "users.xlsx"), dic).Select(c => c.Gender));
        }

        [Fact]
        public void ImportReadsXlsAndRefusesOtherTypes()
        {
            HSSFWorkbook book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet("Sheet1");
            sheet.CreateRow(0).CreateCell(0).SetCellValue("账号");
            sheet.GetRow(0).CreateCell(1).SetCellValue("性别");
            sheet.CreateRow(1).CreateCell(0).SetCellValue("dave");
            // The value is set as text; the import must parse "2" into the int Gender.
            sheet.GetRow(1).CreateCell(1).SetCellValue("2");
            using MemoryStream stream = new MemoryStream();
            book.Write(stream);
            Dictionary<string, string> dic = new Dictionary<string, string> { { "Account", "账号" }, { "Gender", "性别" } };

            UserModel user = Assert.Single(NPOICommon.Instance.IFormFileToEntitys<UserModel>(File(stream.ToArray(), "users.xls"), dic));
            Assert.Equal("dave", user.Account);
            Assert.Equal(2, user.Gender);
            // Same bytes with only the extension changed: the format follows the file name, and a
            // name other than .xls or .xlsx throws with this message.
            Exception error = Assert.Throws<Exception>(() => NPOICommon.Instance.IFormFileToEntitys<UserModel>(File(stream.ToArray(), "users.csv"), dic));
            Assert.Equal("未知类型", error.Message);
        }

        [Fact]
        public void HashDictionaryKeepsKeysMarkedTrue()
        {
            Dictionary<string, string> header = new Dictionary<string, string> { { "Name", "姓名" }, { "OrganizeName", "部门" }, { "Account", "账号" } };
            // Data keys are the header keys with a lower-case first letter. True and TRUE both
            // count as true, false drops the entry, and the kept entries carry the header's keys
            // and texts.
            Dictionary<string, string> data = new Dictionary<string, string> { { "name", "True" }, { "organizeName", "TRUE" }, { "account", "false" } };
            Dictionary<string, string> result = NPOICommon.Instance.HashDictionary(header, data);
            Assert.Equal(new Dictionary<string, string> { { "Name", "姓名" }, { "OrganizeName", "部门" } }, result);
        }
    }
}
