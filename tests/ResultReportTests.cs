/*
 * Checks the result report screens (tabulation sheet, semester and yearly summary, yearly
 * tabulation and detailed mark sheet) and their PDF exports against a fixed set of compiled marks.
 * Fixture rewrites programme 4001's master rows, two committees, four courses, five offer rows and
 * eight course results in one multi-statement batch, then logs in a fresh user. Tests read each
 * get_result endpoint's JSON through Json and Text, and the PDFs through Pdf, whose text InOrder
 * scans part by part. Several tests alter the seeded rows first to reach grade boundaries, other
 * levels or missing committee data.
 */
using System.Text.Json;

namespace IUMS.Tests
{
    // Result reports and PdfViewer over compiled marks of two students, two courses in each semester of level 1.
    public class ResultReportTests
    {
        /// <summary>
        /// Faculty, department and programme all use id 4001, and every report URL starts from this
        /// query.
        /// </summary>
        const string Filter = "FACULTY_ID=4001&DEPARTMENT_ID=4001&PROGRAM_ID=4001";

        static Site Fixture()
        {
            // Each master row is deleted and then reinserted. Offer rows 4001–4004 are level 1,
            // semesters 1 and 2 of 2025, while 4005 puts student 4501 in semester 3 of level 2
            // with no courses until a test adds one. Student 4502 fails T5-102 and earns 0 of its
            // 2 credits.
            Site.Sql(@"DELETE FROM MASTER_FACULTY WHERE ID=4001; INSERT INTO MASTER_FACULTY (ID, FACULTY_NAME, STATUS) VALUES (4001, 'T5 Faculty of Science', 1);
DELETE FROM MASTER_DEPARTMENT WHERE ID=4001; INSERT INTO MASTER_DEPARTMENT (ID, DEPARTMENT_NAME, FACULTY_ID, STATUS) VALUES (4001, 'T5 Physics', 4001, 1);
DELETE FROM MASTER_ACADEMIC_PROGRAM WHERE ID=4001; INSERT INTO MASTER_ACADEMIC_PROGRAM (ID, PROGRAM_NAME, FACULTY_ID, DEPARTMENT_ID) VALUES (4001, 'T5 BSc Physics', 4001, 4001);
DELETE FROM HR_PERSONALINFO WHERE EMPLOYEE_ID LIKE 'T5E%';
INSERT INTO HR_PERSONALINFO (EMPLOYEE_ID, EMPLOYEE_NAME) VALUES ('T5E1','T5 Head Rahman'),('T5E2','T5 Member Akter'),('T5E3','T5 Member Bose'),('T5E4','T5 Member Chowdhury');
DELETE FROM ACA_EXAM_COMMITTEE WHERE PROGRAM_ID=4001;
INSERT INTO ACA_EXAM_COMMITTEE (COMMITTEE_HEAD, PROGRAM_ID, SEMESTER_ID, YEAR, MEMBER1, MEMBER2, MEMBER3, STATUS) VALUES ('T5E1',4001,1,2025,'T5E2','T5E3','T5E4',1),('T5E1',4001,2,2025,'T5E2','T5E3','T5E4',1);
DELETE FROM MASTER_COURSE WHERE COURSE_CODE LIKE 'T5-%';
INSERT INTO MASTER_COURSE (COURSE_CODE, COURSE_NAME, COURSE_CREDIT, FACULTY_ID, DEPARTMENT_ID, PROGRAM_ID, LEVEL_ID, SEMESTER_ID, YEAR, COURSE_TYPE, ORDER_BY, STATUS) VALUES
 ('T5-101','T5 Mechanics','3',4001,4001,4001,1,1,2025,1,1,1),('T5-102','T5 Optics','2',4001,4001,4001,1,1,2025,1,2,1),
 ('T5-201','T5 Waves','3',4001,4001,4001,1,2,2025,1,1,1),('T5-202','T5 Heat','2',4001,4001,4001,1,2,2025,1,2,1);
DELETE FROM ACA_SEMESTER_OFFER_STD WHERE ID BETWEEN 4001 AND 4005;
INSERT INTO ACA_SEMESTER_OFFER_STD (ID, STUDENT_ID, PROGRAM_ID, SEMESTER_ID, YEAR, LEVEL_ID, STATUS) VALUES (4001,'4501',4001,1,'2025',1,1),(4002,'4502',4001,1,'2025',1,1),(4003,'4501',4001,2,'2025',1,1),(4004,'4502',4001,2,'2025',1,1),(4005,'4501',4001,3,'2025',2,1);
DELETE FROM ACA_SEMESTER_STD_COURSE WHERE COURSE_CODE LIKE 'T5-%';
INSERT INTO ACA_SEMESTER_STD_COURSE (SEMESTER_STUDENT_ID, COURSE_CODE, PROGRAM_ID, LEVEL_ID, SEMESTER_ID, YEAR, IS_FINAL, INTERNAL_MARKS, FIRST_EXAMINER_MARKS, SECOND_EXAMINER_MARKS, AVG_MARKS, TOTAL_MARKS, GRADE_POINT, LETTER_GRADE, CREDIT_ATTEMPED, CREDIT_EARNED) VALUES
 (4001,'T5-101',4001,1,1,2025,2,20,62,62,62,82,4.00,'A+',3,3),(4001,'T5-102',4001,1,1,2025,2,18,50,50,50,68,3.25,'B+',2,2),
 (4002,'T5-101',4001,1,1,2025,2,15,30,30,30,45,2.25,'C',3,3),(4002,'T5-102',4001,1,1,2025,2,10,25,25,25,35,0.00,'F',2,0),
 (4003,'T5-201',4001,1,2,2025,2,16,60,60,60,76,3.75,'A',3,3),(4003,'T5-202',4001,1,2,2025,2,18,40,40,40,58,2.75,'B-',2,2),
 (4004,'T5-201',4001,1,2,2025,2,12,50,50,50,62,3.00,'B',3,3),(4004,'T5-202',4001,1,2,2025,2,10,40,40,40,50,2.50,'C+',2,2);");
            Site.User("t5head", 1, 4001, 4001, 1);
            return Site.As("t5head");
        }

        static JsonElement Json(Site site, string url)
        {
            return JsonDocument.Parse(site.Get(url)).RootElement;
        }

        static string Text(JsonElement e)
        {
            // Numbers print with at most two decimals and no trailing zeros, so 18.50 gives 18.5
            // and 9.00 gives 9. Any other element prints its own text, so a string appears without
            // quotes.
            return e.ValueKind == JsonValueKind.Number ? e.GetDecimal().ToString("0.##") : e.ToString();
        }

        static string Pdf(Site site, string url)
        {
            // GetBytes also asserts that the response is a PDF before pdftotext extracts its text.
            return Site.PdfText(site.GetBytes(url, "application/pdf"));
        }

        // Header from ReportPartial/TabulationHeader, then the body, then the committee from ReportPartial/ExamCommittee.
        static void InOrder(string text, params string[] parts)
        {
            // Each search starts where the previous part was found, so the parts must appear in
            // this order; a part equal to the one before it can match at the same spot.
            int at = 0;
            foreach (var part in parts)
            {
                at = text.IndexOf(part, at);
                Assert.True(at >= 0, part + " not in order in:\n" + text);
            }
        }

        static void Screen(Site site, string url, params string[] options)
        {
            var page = site.Get(url);
            foreach (var option in options) Assert.Contains(option, page);
            // Index 1 is the controller, because the leading slash leaves an empty first element.
            var controller = url.Split('/')[1];
            // The department and programme lookups of that same controller must return JSON arrays
            // whose first entry is the fixture's row.
            Assert.Equal("T5 Physics", Json(site, "/" + controller + "/get_dept?FACULTY_ID=4001")[0].GetProperty("DEPARTMENT_NAME").GetString());
            Assert.Equal("T5 BSc Physics", Json(site, "/" + controller + "/get_programme?" + Filter)[0].GetProperty("PROGRAM_NAME").GetString());
        }

        [Fact]
        public void Tabulation_sheet_gives_each_students_marks_TPS_average_point_and_letter_and_prints_them()
        {
            var site = Fixture();
            // The screen must preselect the fixture department and offer its programme, semester 1
            // and year 2025.
            Screen(site, "/TabulationSheet/Index", "selected=\"selected\" value=\"4001\">T5 Physics<", "value=\"4001\">T5 BSc Physics<", "value=\"1\">1st Semester<", ">2025<");
            var r = Json(site, "/TabulationSheet/get_result?" + Filter + "&SEMESTER_ID=1&YEAR=2025");
            Assert.Equal("T5-101,T5-102", string.Join(",", r.GetProperty("course_list").EnumerateArray().Select(c => c.GetProperty("COURSE_CODE").GetString())));
            // Each line holds the student id, the number of course entries in First, the TPS and
            // AVG_POINT from Second, and the letter in Third.
            var students = r.GetProperty("result_list").EnumerateArray().Select(s => s.GetProperty("Student_id") + " " + s.GetProperty("First").GetArrayLength() + " " +
                Text(s.GetProperty("Second").GetProperty("TPS")) + " " + Text(s.GetProperty("Second").GetProperty("AVG_POINT")) + " " + s.GetProperty("Third"));
            // For 4501, TPS is 3×4.00 + 2×3.25 = 18.5, and AVG_POINT 3.63 is the plain mean of
            // 4.00 and 3.25 (3.625). For 4502, TPS is 3×2.25 + 2×0.00 = 6.75, with mean 1.125
            // shown as 1.13 and letter F.
            Assert.Equal(new[] { "4501 2 18.5 3.63 A-", "4502 2 6.75 1.13 F" }, students);
            // committe1 holds the head's name and committee4 the third member's, matching the key
            // order checked at the end of this file.
            Assert.Equal("T5 Head Rahman", r.GetProperty("committe1").GetString());
            Assert.Equal("T5 Member Chowdhury", r.GetProperty("committee4").GetString());

            // The viewer page frames the ExportPdf address on the site's base address, with each &
            // encoded as &amp; inside the attribute.
            Assert.Contains("src=\"http://127.0.0.1:8080/TabulationSheet/ExportPdf?" + Filter.Replace("&", "&amp;") + "&amp;SEMESTER_ID=1&amp;YEAR=2025\"",
                site.Get("/TabulationSheet/Viewer?" + Filter + "&SEMESTER_ID=1&YEAR=2025"));
            // The PDF text must run in this order: header, first course, each student's mark,
            // letter and point, the TPS printed with four decimals (18.5000), the average and the
            // letter, then the committee and the Chairman label.
            var text = Pdf(site, "/TabulationSheet/ExportPdf?" + Filter + "&SEMESTER_ID=1&YEAR=2025");
            InOrder(text, "University Name", "T5 BSc Physics", "1st Year 1st Semester Examination 2025", "T5-101 T5 Mechanics (3)",
                "4501", "82.00 A+ 4.00", "18.5000", "3.63", "A-", "4502", "35.00 F 0.00", "6.7500", "1.13", "F", "T5 Head Rahman", "T5 Member Chowdhury", "Chairman");
        }

        [Fact]
        public void Summary_result_gives_semester_GPA_letter_and_remarks_and_prints_semester_and_level_results()
        {
            var site = Fixture();
            Screen(site, "/SummeryResult/Index", "value=\"2\">2nd Semester<");
            Assert.Contains("value=\"1\">1st Year<", site.Get("/SummeryResult/YearlySummery"));
            var r = Json(site, "/SummeryResult/get_result?" + Filter + "&SEMESTER_ID=1&YEAR=2025");
            // This average is weighted by credit and divided by the 5 credits attempted: 4501 gets
            // 18.5 / 5 = 3.7 and 4502 gets 6.75 / 5 = 1.35, unlike the plain mean on the
            // tabulation sheet.
            Assert.Equal(new[] { "4501 3.7 A- Very Good", "4502 1.35 F Fail" }, r.GetProperty("result").EnumerateArray()
                .Select(s => s.GetProperty("STUDENT_ID") + " " + Text(s.GetProperty("AVG_POINT")) + " " + s.GetProperty("GPL") + " " + s.GetProperty("REMARKS")));
            Assert.Equal("T5 Head Rahman", r.GetProperty("chairman").GetString());

            // filePath carries only the first query field and the others follow outside it; the
            // expected frame address joins them all and appends an empty LEVEL_ID.
            var viewer = site.Get("/SummeryResult/Viewer?filePath=" + Uri.EscapeDataString("/SummeryResult/ExportPdf?FACULTY_ID=4001") + "&DEPARTMENT_ID=4001&PROGRAM_ID=4001&SEMESTER_ID=2&YEAR=2025");
            Assert.Contains("src=\"/SummeryResult/ExportPdf?" + Filter.Replace("&", "&amp;") + "&amp;SEMESTER_ID=2&amp;YEAR=2025&amp;LEVEL_ID=\"", viewer);
            // Semester 2 figures: 4501 gets (3×3.75 + 2×2.75) / 5 = 3.35 and 4502 gets (3×3.00 +
            // 2×2.50) / 5 = 2.80.
            InOrder(Pdf(site, "/SummeryResult/ExportPdf?" + Filter + "&SEMESTER_ID=2&YEAR=2025&LEVEL_ID="),
                "University Name", "1st Year 2nd Semester Examination 2025", "4501", "3.35", "B+", "Good", "4502", "2.80", "B-", "Above Average", "T5 Head Rahman", "Chairman");
            // The yearly screen has no semester: the empty SEMESTER_ID is skipped and the level's semesters are listed.
            var level = Pdf(site, "/SummeryResult/ExportPdf?" + Filter + "&SEMESTER_ID=&YEAR=2025&LEVEL_ID=1");
            InOrder(level, "1st Year Examination 2025", "4501", "4502", "T5 Member Akter");
            // 3.70 is 4501's semester 1 figure and 2.80 is 4502's semester 2 figure, so both
            // semesters of the level are printed.
            Assert.Contains("3.70", level);
            Assert.Contains("2.80", level);
        }

        [Fact]
        public void Yearly_tabulation_gives_both_semesters_and_the_yearly_average_and_letter()
        {
            var site = Fixture();
            Screen(site, "/YearlyTabulation/Index", "value=\"4\">4th Year<");
            var r = Json(site, "/YearlyTabulation/get_result?" + Filter + "&LEVEL_ID=1&YEAR=2025");
            // result holds semester 1's courses and result1 semester 2's, in course order.
            Assert.Equal(new[] { "T5-101", "T5-102", "T5-201", "T5-202" }, r.GetProperty("result").EnumerateArray().Concat(r.GetProperty("result1").EnumerateArray()).Select(c => c.GetProperty("COURSE_CODE").GetString()));
            // For 4501, semester TPS 18.5 and 16.75 arrive as 19 and 17, and (19 + 17) / (5 + 5) =
            // 3.60, an A-.
            Assert.Equal(new[] { "4501 A+ B-: 19 A- 17 B+ 3.60 A- Very Good", "4502 C C+: 7 F 14 B- 2.63 C+ Average" }, Yearly(r));
            // ExHou_name carries the committee's third member.
            Assert.Equal("T5 Member Chowdhury", r.GetProperty("ExHou_name").GetString());
        }

        static IEnumerable<string> Yearly(JsonElement r)
        {
            // lst21[0] and lst22[1] pick the first course of semester 1 and the second course of
            // semester 2. Raw ToString prints the numbers exactly as sent, followed by each
            // semester's TPS and letter, the yearly average and letter, and both remarks.
            return r.GetProperty("result12").EnumerateArray().Select(s => s.GetProperty("ID") + " " + s.GetProperty("lst21")[0].GetProperty("LETTER_GRADE") + " " +
                s.GetProperty("lst22")[1].GetProperty("LETTER_GRADE") + ": " + s.GetProperty("Tabulationsumery11").GetProperty("TPS") + " " + s.GetProperty("gpLetter11") + " " +
                s.GetProperty("Tabulationsumery2").GetProperty("TPS") + " " + s.GetProperty("gpLetter2") + " " + s.GetProperty("yrfgpLetter12") + " " + s.GetProperty("remarks") + " " + s.GetProperty("remarks1"));
        }

        [Fact]
        public void Detailed_mark_sheet_gives_each_students_course_marks_and_the_committee_names()
        {
            var site = Fixture();
            Screen(site, "/DetailedMarksheet/Index", "value=\"1\">1st Semester<");
            // Semester 2 this time, so only T5-201 and T5-202 appear.
            var r = Json(site, "/DetailedMarksheet/get_result?" + Filter + "&SEMESTER_ID=2&YEAR=2025");
            Assert.Equal("T5-201,T5-202", string.Join(",", r.GetProperty("Item1").EnumerateArray().Select(c => c.GetProperty("COURSE_CODE").GetString())));
            // PS is grade point times credit: for 4501, T5-201 gives 3.75 × 3 = 11.25 and T5-202
            // gives 2.75 × 2 = 5.5. Text drops trailing zeros, so 4502's 9.00 reads 9.
            Assert.Equal(new[] { "4501: T5-201 16 60 60 76 A 11.25, T5-202 18 40 40 58 B- 5.5", "4502: T5-201 12 50 50 62 B 9, T5-202 10 40 40 50 C+ 5" },
                r.GetProperty("Item2").EnumerateArray().Select(s => s.GetProperty("Item1") + ": " + string.Join(", ", s.GetProperty("Item2").EnumerateArray().Select(c =>
                    string.Join(" ", new[] { "COURSE_CODE", "INTERNAL_MARKS", "FIRST_EXAMINER_MARKS", "SECOND_EXAMINER_MARKS", "TOTAL_MARKS", "LETTER_GRADE", "PS" }.Select(k => Text(c.GetProperty(k))))))));
            // Item3 to Item6 carry the head and the three members in committee order.
            Assert.Equal(new[] { "T5 Head Rahman", "T5 Member Akter", "T5 Member Bose", "T5 Member Chowdhury" }, new[] { "Item3", "Item4", "Item5", "Item6" }.Select(k => r.GetProperty(k).GetString()));
        }

        [Fact]
        public void Pdf_viewer_shows_the_given_file_in_a_frame()
        {
            // The filepath value is placed into the iframe src unchanged.
            Assert.Contains("<iframe src=\"/TabulationSheet/ExportPdf?FACULTY_ID=4001\"", Fixture().Get("/PdfViewer/Index?filepath=" + Uri.EscapeDataString("/TabulationSheet/ExportPdf?FACULTY_ID=4001")));
        }

        [Fact]
        public void The_letter_of_an_average_point_follows_the_grade_scale_boundaries()
        {
            var site = Fixture();
            // Both of 4501's courses get the same grade point, so the plain mean on the tabulation
            // sheet and the credit-weighted summary average both equal it. Each pair then probes
            // one side of a letter band, for example 3.75 is still A, 3.74 drops to A-, 2.24 is D
            // and 1.99 is F.
            foreach (var (point, letter) in new[] { ("4.00", "A+"), ("3.99", "A"), ("3.75", "A"), ("3.74", "A-"), ("3.50", "A-"), ("3.49", "B+"), ("2.25", "C"), ("2.24", "D"), ("2.00", "D"), ("1.99", "F") })
            {
                Site.Sql("UPDATE ACA_SEMESTER_STD_COURSE SET GRADE_POINT=@p0 WHERE SEMESTER_STUDENT_ID=4001", point);
                var tabulation = Json(site, "/TabulationSheet/get_result?" + Filter + "&SEMESTER_ID=1&YEAR=2025").GetProperty("result_list")[0];
                // F2 keeps two decimals, so 4.00 compares as 4.00.
                Assert.Equal(point + " " + letter, tabulation.GetProperty("Second").GetProperty("AVG_POINT").GetDecimal().ToString("F2") + " " + tabulation.GetProperty("Third"));
                Assert.Equal(letter, Json(site, "/SummeryResult/get_result?" + Filter + "&SEMESTER_ID=1&YEAR=2025").GetProperty("result")[0].GetProperty("GPL").GetString());
            }
        }

        [Fact]
        public void The_yearly_average_weighs_both_semesters_of_the_level_by_credit_and_leaves_other_levels_out()
        {
            var site = Fixture();
            // A 3rd-semester (level 2) fail in the same year does not enter level 1's figures.
            Site.Sql(@"INSERT INTO ACA_SEMESTER_STD_COURSE (SEMESTER_STUDENT_ID, COURSE_CODE, PROGRAM_ID, LEVEL_ID, SEMESTER_ID, YEAR, IS_FINAL, TOTAL_MARKS, GRADE_POINT, LETTER_GRADE, CREDIT_ATTEMPED, CREDIT_EARNED) VALUES (4005,'T5-301',4001,2,3,2025,2,20,0,'F',4,0)");
            // Student 4502 earns 3 credits (TPS 7) in the 1st and 5 credits (TPS 14) in the 2nd semester: (7 + 14) / (3 + 5) = 2.63, not the mean (1.13 + 2.75) / 2 of the semesters' average points.
            Assert.Equal(new[] { "4501 A+ B-: 19 A- 17 B+ 3.60 A- Very Good", "4502 C C+: 7 F 14 B- 2.63 C+ Average" }, Yearly(Json(site, "/YearlyTabulation/get_result?" + Filter + "&LEVEL_ID=1&YEAR=2025")));
        }

        [Fact]
        public void Yearly_tabulation_gives_each_student_of_the_level_his_own_letter_without_earned_credits_or_matching_band()
        {
            var site = Fixture();
            // 4503 sits only the 3rd semester (level 2); 4502 failed every course of level 1, so earned no credit: 0.00 F Fail.
            Site.Sql(@"UPDATE ACA_SEMESTER_OFFER_STD SET STUDENT_ID='4503' WHERE ID=4005; UPDATE ACA_SEMESTER_STD_COURSE SET GRADE_POINT=0, LETTER_GRADE='F', CREDIT_EARNED=0 WHERE SEMESTER_STUDENT_ID IN (4002,4004);
INSERT INTO ACA_SEMESTER_STD_COURSE (SEMESTER_STUDENT_ID, COURSE_CODE, PROGRAM_ID, LEVEL_ID, SEMESTER_ID, YEAR, IS_FINAL, TOTAL_MARKS, GRADE_POINT, LETTER_GRADE, CREDIT_ATTEMPED, CREDIT_EARNED) VALUES (4005,'T5-301',4001,2,3,2025,2,80,4,'A+',4,4)");
            var url = "/YearlyTabulation/get_result?" + Filter + "&LEVEL_ID=1&YEAR=2025";
            // Only two lines come back: 4503 has no level 1 rows, and 4502's average is 0.00 with
            // letter F and remark Fail.
            Assert.Equal(new[] { "4501 A+ B-: 19 A- 17 B+ 3.60 A- Very Good", "4502 F F: 0 F 0 F 0.00 F Fail" }, Yearly(Json(site, url)));
            // Points above the 4-point scale match no band: 4502's letters and remarks stay empty, not 4501's.
            Site.Sql("UPDATE ACA_SEMESTER_STD_COURSE SET GRADE_POINT=5, CREDIT_EARNED=CREDIT_ATTEMPED WHERE SEMESTER_STUDENT_ID IN (4002,4004)");
            // Grade point 5 over 3 + 2 credits gives TPS 25 in each semester and an average of
            // 5.00. The course letters stay F as stored, while the semester and yearly letters and
            // both remarks are empty.
            Assert.Equal(new[] { "4501 A+ B-: 19 A- 17 B+ 3.60 A- Very Good", "4502 F F: 25  25  5.00  " }, Yearly(Json(site, url)));
            // The tabulation sheet also leaves 4502's letter empty.
            Assert.Equal("", Json(site, "/TabulationSheet/get_result?" + Filter + "&SEMESTER_ID=1&YEAR=2025").GetProperty("result_list")[1].GetProperty("Third").ToString());
            // The PDF still prints 4502's 5.00 between 4501's letter and the committee.
            InOrder(Pdf(site, "/TabulationSheet/ExportPdf?" + Filter + "&SEMESTER_ID=1&YEAR=2025"), "4501", "A-", "4502", "5.00", "T5 Head Rahman");
        }

        [Fact]
        public void Reports_leave_committee_names_empty_for_an_empty_slot_a_missing_personal_record_or_no_committee()
        {
            var site = Fixture();
            // First an empty member slot and a member without a personal record, then no committee at all for the program and year.
            Site.Sql("UPDATE ACA_EXAM_COMMITTEE SET MEMBER2=NULL WHERE PROGRAM_ID=4001; DELETE FROM HR_PERSONALINFO WHERE EMPLOYEE_ID='T5E4'");
            // The first pass expects the head and first member named and the other two empty. The
            // loop then deletes the committees, so the second pass expects four empty names.
            foreach (var names in new[] { "T5 Head Rahman|T5 Member Akter||", "|||" })
            {
                var q = Filter + "&SEMESTER_ID=1&LEVEL_ID=1&YEAR=2025";
                // of reads the named keys from one endpoint's JSON and joins them with |, the same
                // shape as the expected string.
                Func<string, string[], string> of = (url, keys) => { var r = Json(site, url + q); return string.Join("|", keys.Select(k => r.GetProperty(k).ToString())); };
                Assert.Equal(names, of("/TabulationSheet/get_result?", new[] { "committe1", "committee2", "committee3", "committee4" }));
                Assert.Equal(names, of("/SummeryResult/get_result?", new[] { "chairman", "member1", "member2", "member3" }));
                Assert.Equal(names, of("/DetailedMarksheet/get_result?", new[] { "Item3", "Item4", "Item5", "Item6" }));
                Assert.Equal(names, of("/YearlyTabulation/get_result?", new[] { "exr_name", "Mexr_name", "Mexr_name1", "ExHou_name" }));
                // The committee partial must render the same four names as adjacent table cells,
                // empty cells included.
                Assert.Contains("<td>" + names.Replace("|", "</td><td>") + "</td>", site.Get("/ReportPartial/ExamCommittee?program_id=4001&semester_id=1&exam_year=2025"));
                Site.Sql("DELETE FROM ACA_EXAM_COMMITTEE WHERE PROGRAM_ID=4001");
            }
        }
    }
}
