/*
 * Drives the marks workflow over fixed-ID rows: the constructor resets faculty, department,
 * program, committee and two student offers under ID 3600 and gives the examiner and head logins
 * program 3600, and Course seeds a course with one result row per student. Examiners enter marks
 * through Exammarksentry (form, edit, delete, Excel import, PDF list); the head compiles them
 * through Compilemarks and Supplementary/CompileSupmarks. Submit replays a page's own form, so
 * antiforgery and row fields come from the page, while refusal checks build their posts by hand.
 * Col reads a stored column back as text.
 */
using System.IO.Compression;
using System.Net;
using System.Text.RegularExpressions;

namespace IUMS.Tests
{
    // Examiners t4tex1..3 enter marks for two students of a course, committee head t4thead compiles them.
    public class MarksTests
    {
        /// <summary>
        /// xUnit runs this before every test; each row is deleted by ID before it is reinserted, so
        /// every test starts from the same master rows.
        /// </summary>
        public MarksTests()
        {
            Site.Sql(@"DELETE FROM MASTER_FACULTY WHERE ID=3600; INSERT INTO MASTER_FACULTY (ID, FACULTY_NAME, STATUS) VALUES (3600, 'T4T Faculty', 1);
DELETE FROM MASTER_DEPARTMENT WHERE ID=3600; INSERT INTO MASTER_DEPARTMENT (ID, DEPARTMENT_NAME, FACULTY_ID, STATUS) VALUES (3600, 'T4T Mathematics', 3600, 1);
DELETE FROM MASTER_ACADEMIC_PROGRAM WHERE ID=3600; INSERT INTO MASTER_ACADEMIC_PROGRAM (ID, PROGRAM_NAME, FACULTY_ID, DEPARTMENT_ID) VALUES (3600, 'T4T BSc Mathematics', 3600, 3600);
DELETE FROM ACA_EXAM_COMMITTEE WHERE ID=3600; INSERT INTO ACA_EXAM_COMMITTEE (ID, COMMITTEE_HEAD, PROGRAM_ID, SEMESTER_ID, YEAR, STATUS) VALUES (3600, 't4thead', 3600, 1, 2025, 1);
DELETE FROM ACA_SEMESTER_OFFER_STD WHERE ID IN (3600, 3601);
INSERT INTO ACA_SEMESTER_OFFER_STD (ID, STUDENT_ID, PROGRAM_ID, SEMESTER_ID, YEAR, LEVEL_ID, STATUS) VALUES (3600, 'T4TS1', 3600, 1, '2025', 1, 1), (3601, 'T4TS2', 3600, 1, '2025', 1, 1);");
            // Each login gets 3600 for both ID arguments and then program 3600.
            foreach (var user in new[] { "t4tex1", "t4tex2", "t4tex3", "t4thead" })
            {
                Site.User(user, 3, 3600, 3600);
                Site.Sql("UPDATE USERS SET PROGRAM_ID=3600 WHERE USERNAME=@p0", user);
            }
        }

        // Course T4T-<id> examined by t4tex1, t4tex2, t4tex3; rows 3700+10*(id-3600)+0/1 for T4TS1/T4TS2, with marks m = internal, first, second of each student (submitted) if given.
        static void Course(int id, int qty = 2, int supple = 0, params int[] m)
        {
            // The course has 100 full marks, 70 theory and 30 internal, and EXAMINER_QTY qty; its
            // section row names t4tex1..3 as main and sub teachers and sets IS_SUPPLE to supple.
            Site.Sql($@"DELETE FROM MASTER_COURSE WHERE ID={id}; DELETE FROM MASTER_SECTION_COURSE WHERE ID={id};
INSERT INTO MASTER_COURSE (ID, COURSE_CODE, COURSE_NAME, YEAR, SEMESTER_ID, LEVEL_ID, FACULTY_ID, DEPARTMENT_ID, PROGRAM_ID, STATUS, FULL_MARKS, THEORY_MARKS, INTERNAL_MARKS, EXAMINER_QTY, ORDER_BY)
 VALUES ({id}, 'T4T-{id}', 'Course {id}', 2025, 1, 1, 3600, 3600, 3600, 1, 100, 70, 30, {qty}, {id});
INSERT INTO MASTER_SECTION_COURSE (ID, PROGRAM_ID, YEAR, SEMESTER_ID, COURSE_CODE, MAIN_TEACHER, SUB_TEACHER, SUB_TEACHER_2, IS_SUPPLE) VALUES ({id}, 3600, 2025, 1, 'T4T-{id}', 't4tex1', 't4tex2', 't4tex3', {supple});");
            // n = 0 is T4TS1 (offer 3600), n = 1 is T4TS2 (offer 3601).
            for (int n = 0; n < 2; n++)
            {
                // With marks given, f = 2 marks the first and second examiners as submitted; the
                // row's own IS_FINAL stays 0 until compiled.
                int row = Row(id, n), f = m.Length > 0 ? 2 : 0;
                // supple lands in IS_SPL and CREDIT_ATTEMPED is 3. Example: Course(3602, 2, 0, 25,
                // 52, 60, 21, 30, 32) gives row 3720 internal 25, first 52, second 60 and row 3721
                // internal 21, first 30, second 32.
                Site.Sql($@"DELETE FROM ACA_SEMESTER_STD_COURSE WHERE ID={row};
INSERT INTO ACA_SEMESTER_STD_COURSE (ID, SEMESTER_STUDENT_ID, COURSE_CODE, PROGRAM_ID, SEMESTER_ID, YEAR, LEVEL_ID, STATUS, IS_FINAL, IS_FINAL_FIRST_EXAMINER, IS_FINAL_SECOND_EXAMINER, IS_FINAL_THIRD_EXAMINER,
 THIRD_EXAMINER_NEED, INTERNAL_MARKS, FIRST_EXAMINER_MARKS, SECOND_EXAMINER_MARKS, THIRD_EXAMINER_MARKS, IS_SPL, IS_SUPPLE_FINAL, CREDIT_ATTEMPED)
 VALUES ({row}, {3600 + n}, 'T4T-{id}', 3600, 1, 2025, 1, 1, 0, {f}, {f}, 0, 0, {M(m, 3 * n)}, {M(m, 3 * n + 1)}, {M(m, 3 * n + 2)}, 0, {supple}, 0, 3)");
            }
        }

        /// <summary>
        /// Missing marks default to 0, so Course(id) alone gives all-zero marks.
        /// </summary>
        static int M(int[] m, int i) => m.Length > i ? m[i] : 0;

        /// <summary>
        /// Row(3602, 1) = 3700 + 20 + 1 = 3721; each course owns a block of ten IDs.
        /// </summary>
        static int Row(int course, int student) => 3700 + 10 * (course - 3600) + student;

        /// <summary>
        /// Gives null when no row has that ID, which the delete check relies on.
        /// </summary>
        static string Col(string column, int row) => Site.Scalar($"SELECT {column} FROM ACA_SEMESTER_STD_COURSE WHERE ID={row}")?.ToString();

        // Posts the form on page with the inputs it shows, fields "name=value" replacing the inputs of that name.
        static string Submit(Site site, string page, params string[] fields)
        {
            // The pattern needs name before value inside one input tag; other inputs, textareas
            // and selects are not posted.
            var form = Regex.Matches(site.Get(page), "<input[^>]* name=\"([^\"]+)\"[^>]* value=\"([^\"]*)\"")
                .Select(x => KeyValuePair.Create(x.Groups[1].Value, WebUtility.HtmlDecode(x.Groups[2].Value))).ToList();
            // Splits at the first = only, so a value may itself contain =.
            var given = fields.Select(x => x.Split('=', 2)).Select(x => KeyValuePair.Create(x[0], x[1])).ToList();
            // A given name drops every page input of that name, so passing ID[]=3700 alone posts
            // just that row.
            form.RemoveAll(x => given.Any(g => g.Key == x.Key));
            return site.Send(page, new FormUrlEncodedContent(form.Concat(given)));
        }

        [Fact]
        public void Examiner_enters_marks_as_draft_then_final_exports_the_sheet_and_edits_and_deletes_a_row()
        {
            Course(3600);
            var ex1 = Site.As("t4tex1");
            Assert.Contains("T4T-3600", ex1.Get("/Exammarksentry/Index"));
            Assert.Contains("3rd Semester", ex1.Get("/Exammarksentry/get_semester?LEVEL_ID=2"));
            // Draft save for both rows; with two examiners the internal mark goes to
            // INTERNAL_MARKS.
            Submit(ex1, "/Exammarksentry/Create/3600", "is_final=1", "ID[]=3700", "ID[]=3701", "INTERNAL_MARKS[]=25", "INTERNAL_MARKS[]=20", "FIRST_EXAMINER_MARKS[]=50", "FIRST_EXAMINER_MARKS[]=30");
            Assert.Equal(new[] { "1", "25.00", "50.00", "30.00" }, new[] { Col("IS_FINAL_FIRST_EXAMINER", 3700), Col("INTERNAL_MARKS", 3700), Col("FIRST_EXAMINER_MARKS", 3700), Col("FIRST_EXAMINER_MARKS", 3701) });
            // Only row 3700 is posted, so 3701 keeps its 30; decimals are stored to two places.
            Submit(ex1, "/Exammarksentry/Create/3600", "is_final=1", "ID[]=3700", "FIRST_EXAMINER_MARKS[]=52.5", "INTERNAL_MARKS[]=24.5");
            Assert.Equal(new[] { "24.50", "52.50" }, new[] { Col("INTERNAL_MARKS", 3700), Col("FIRST_EXAMINER_MARKS", 3700) });
            // The form shows the value as entered, 52.5, not the stored 52.50.
            Assert.Contains("value=\"52.5\"", ex1.Get("/Exammarksentry/Create/3600"));
            // is_final=2 submits as final: the flag becomes 2 and the page says so.
            Submit(ex1, "/Exammarksentry/Create/3600", "is_final=2", "ID[]=3700", "FIRST_EXAMINER_MARKS[]=52", "INTERNAL_MARKS[]=25");
            Assert.Equal("2", Col("IS_FINAL_FIRST_EXAMINER", 3700));
            Assert.Contains("Submitted as final", ex1.Get("/Exammarksentry/Create/3600"));
            // The export is an HTML table served as application/ms-excel, read here as text.
            var sheet = System.Text.Encoding.UTF8.GetString(ex1.GetBytes("/Exammarksentry/ExportExcel/3600", "application/ms-excel"));
            Assert.Matches("T4TS1</td><td>[^<]*</td><td>52.00<", sheet);
            Assert.Contains("52.00", ex1.Get("/Exammarksentry/Details/3700"));
            // Only the posted mark changes; internal mark, course and student keep their stored
            // values.
            Submit(ex1, "/Exammarksentry/Edit/3700", "FIRST_EXAMINER_MARKS=55");
            Assert.Equal(new[] { "55.00", "25.00", "T4T-3600", "3600" }, new[] { Col("FIRST_EXAMINER_MARKS", 3700), Col("INTERNAL_MARKS", 3700), Col("COURSE_CODE", 3700), Col("SEMESTER_STUDENT_ID", 3700) });
            Submit(ex1, "/Exammarksentry/Delete/3701");
            Assert.Null(Col("ID", 3701));
        }

        [Fact]
        public void Only_the_course_s_examiners_enter_edit_or_delete_its_marks_and_the_list_filters_all_of_their_courses()
        {
            Course(3607);
            // Semester 2 lets the list's semester filter be checked.
            Site.Sql("UPDATE MASTER_COURSE SET SEMESTER_ID=2 WHERE ID=3607");
            // t4tother shares faculty and department but teaches none of the course.
            Site.User("t4tother", 3, 3600, 3600);
            var other = Site.As("t4tother");
            var ex1 = Site.As("t4tex1");
            var ex2 = Site.As("t4tex2");
            Assert.DoesNotContain("T4T-3607", ex2.Get("/Exammarksentry/Index?SEMESTER_ID=1"));
            Assert.Contains("T4T-3607", ex2.Get("/Exammarksentry/Index?SEMESTER_ID=2"));
            Assert.Equal(HttpStatusCode.NotFound, other.Http.GetAsync("/Exammarksentry/Create/999999").Result.StatusCode);
            // Every post carries a valid token, so antiforgery does not reject it: an outsider's
            // entry, ex2 posting as examiner 1, an outsider's edit, ex1 moving the row to another
            // course and an outsider's delete must each give 403.
            foreach (var (site, url, fields) in new[] {
                (other, "/Exammarksentry/Create/3607", new[] { "examiner_no=1", "examinar_qty=2", "is_final=2", "ID[]=3770", "INTERNAL_MARKS[]=1", "FIRST_EXAMINER_MARKS[]=1" }),
                (ex2, "/Exammarksentry/Create/3607", new[] { "examiner_no=1", "examinar_qty=2", "is_final=2", "ID[]=3770", "INTERNAL_MARKS[]=1", "FIRST_EXAMINER_MARKS[]=1" }),
                (other, "/Exammarksentry/Edit/3770", new[] { "ID=3770", "COURSE_CODE=T4T-3607", "FIRST_EXAMINER_MARKS=1" }),
                (ex1, "/Exammarksentry/Edit/3770", new[] { "ID=3770", "COURSE_CODE=T4T-ELSE", "FIRST_EXAMINER_MARKS=1" }),
                (other, "/Exammarksentry/Delete/3770", new[] { "id=3770" }) })
            {
                var content = new FormUrlEncodedContent(fields.Select(x => x.Split('=', 2)).Select(x => KeyValuePair.Create(x[0], x[1])).Append(KeyValuePair.Create("__RequestVerificationToken", Site.Token(site.Get("/Exammarksentry/Importmarks")))));
                Assert.Equal(HttpStatusCode.Forbidden, site.Http.PostAsync(url, content).Result.StatusCode);
            }
            // Row 3770 keeps zero marks, flag 0 and its course after all five refusals.
            Assert.Equal(new[] { "0.00", "0", "T4T-3607" }, new[] { Col("FIRST_EXAMINER_MARKS", 3770), Col("IS_FINAL_FIRST_EXAMINER", 3770), Col("COURSE_CODE", 3770) });
        }

        [Fact]
        public void Each_examiner_s_marks_and_internal_marks_go_to_that_examiner_s_columns()
        {
            // With three examiners each has an own internal-marks column, and the second
            // examiner's form offers it.
            Course(3601, qty: 3);
            var ex1 = Site.As("t4tex1");
            var ex2 = Site.As("t4tex2");
            Assert.Contains("name=\"INTERNAL_MARKS_SECOND_EXAMINER[]\"", ex2.Get("/Exammarksentry/Create/3601"));
            Submit(ex1, "/Exammarksentry/Create/3601", "is_final=1", "ID[]=3710", "INTERNAL_MARKS_FIRST_EXAMINER[]=24", "FIRST_EXAMINER_MARKS[]=40");
            Submit(ex2, "/Exammarksentry/Create/3601", "is_final=2", "ID[]=3710", "INTERNAL_MARKS_SECOND_EXAMINER[]=22", "SECOND_EXAMINER_MARKS[]=44");
            // Each examiner's marks and flag land in their own columns; the third's marks and the
            // shared INTERNAL_MARKS stay 0.00.
            Assert.Equal(new[] { "24.00", "40.00", "1", "22.00", "44.00", "2", "0.00", "0.00" },
                new[] { "INTERNAL_MARKS_FIRST_EXAMINER", "FIRST_EXAMINER_MARKS", "IS_FINAL_FIRST_EXAMINER", "INTERNAL_MARKS_SECOND_EXAMINER", "SECOND_EXAMINER_MARKS", "IS_FINAL_SECOND_EXAMINER", "THIRD_EXAMINER_MARKS", "INTERNAL_MARKS" }.Select(c => Col(c, 3710)));
        }

        [Fact]
        public void Committee_head_compiles_a_course_into_totals_graded_by_the_grade_scale()
        {
            Course(3602, 2, 0, 25, 52, 60, 21, 30, 32);
            var head = Site.As("t4thead");
            // Both examiner statuses read Submited before compiling.
            Assert.Matches("T4T-3602</td>\\s*<td>Course 3602</td>\\s*<td>T4T BSc Mathematics</td>\\s*<td>Submited</td>\\s*<td>Submited</td>", head.Get("/Compilemarks/Index"));
            Assert.Contains("\"COURSE_CODE\":\"T4T-3602\"", head.Get("/Compilemarks/get_courses?YEAR=2025"));
            Assert.Contains("T4T Mathematics", head.Get("/Compilemarks/get_dept?FACULTY_ID=3600"));
            Assert.Contains("T4T BSc Mathematics", head.Get("/Compilemarks/get_programme?FACULTY_ID=3600&DEPARTMENT_ID=3600"));
            Submit(head, "/Compilemarks/Create/3602", "is_final=2");
            // Row 3720: (52 + 60) / 2 = 56 and 25 + 56 = 81, A+ with 4.00; row 3721: (30 + 32) / 2
            // = 31 and 21 + 31 = 52, C+ with 2.50. CREDIT_EARNED takes the 3 credits attempted.
            Assert.Equal(new[] { "25.00", "56.00", "81.00", "A+", "4.00", "2", "3.00" }, new[] { "INTERNAL_MARKS", "AVG_MARKS", "TOTAL_MARKS", "LETTER_GRADE", "GRADE_POINT", "IS_FINAL", "CREDIT_EARNED" }.Select(c => Col(c, 3720)));
            Assert.Equal(new[] { "21.00", "31.00", "52.00", "C+", "2.50", "2", "3.00" }, new[] { "INTERNAL_MARKS", "AVG_MARKS", "TOTAL_MARKS", "LETTER_GRADE", "GRADE_POINT", "IS_FINAL", "CREDIT_EARNED" }.Select(c => Col(c, 3721)));
        }

        [Fact]
        public void Compiling_touches_only_rows_of_the_head_s_committee_and_empty_selections_show_nothing()
        {
            // 3608 has marks; 3609 has none, and its rows are deleted below so its compile pages
            // list no students.
            Course(3608, 2, 0, 25, 52, 60, 21, 30, 32);
            Course(3609);
            // Row 3780 moves to program 3601, outside the head's committee, and is flagged IS_SPL.
            Site.Sql("UPDATE ACA_SEMESTER_STD_COURSE SET PROGRAM_ID=3601, IS_SPL=1 WHERE ID=3780; DELETE FROM ACA_SEMESTER_STD_COURSE WHERE ID IN (3790, 3791)");
            var head = Site.As("t4thead");
            var token = Site.Token(head.Get("/Compilemarks/Create/3608"));
            // Both compile routes refuse the hand-built post for 3780 despite a valid token.
            foreach (var url in new[] { "/Compilemarks/Create/3608", "/Supplementary/CompileSupmarks/Create/3608" })
            {
                var content = new FormUrlEncodedContent(new Dictionary<string, string> { ["is_final"] = "2", ["ID[]"] = "3780", ["avg_marks[]"] = "56", ["total_marks[]"] = "81", ["INTERNAL_MARKS[]"] = "25", ["THIRD_EXAMINER_NEED[]"] = "0", ["__RequestVerificationToken"] = token });
                Assert.Equal(HttpStatusCode.Forbidden, head.Http.PostAsync(url, content).Result.StatusCode);
            }
            // Nothing was written: IS_FINAL 0, TOTAL_MARKS and LETTER_GRADE empty, IS_SUPPLE_FINAL
            // 0.
            Assert.Equal(new[] { "0", "", "", "0" }, new[] { "IS_FINAL", "TOTAL_MARKS", "LETTER_GRADE", "IS_SUPPLE_FINAL" }.Select(c => Col(c, 3780)));
            Assert.DoesNotContain("T4T-3602", head.Get("/Compilemarks/get_courses?SEMESTER_ID=2"));
            Assert.DoesNotContain("T4T-3604", head.Get("/Supplementary/CompileSupmarks/get_courses?SEMESTER_ID=2"));
            Assert.Equal(HttpStatusCode.NotFound, head.Http.GetAsync("/Compilemarks/Create/999999").Result.StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, head.Http.GetAsync("/Supplementary/CompileSupmarks/Create/999999").Result.StatusCode);
            // A course with no student rows still opens and shows its code.
            Assert.Contains("T4T-3609", head.Get("/Compilemarks/Create/3609"));
            Assert.Contains("T4T-3609", head.Get("/Supplementary/CompileSupmarks/Create/3609"));
            var ex1 = Site.As("t4tex1");
            // An examiner who heads no committee sees none of the T4T courses in either compile
            // list.
            foreach (var url in new[] { "/Compilemarks/Index", "/Compilemarks/get_courses", "/Supplementary/CompileSupmarks/Index", "/Supplementary/CompileSupmarks/get_courses" })
                Assert.DoesNotContain("T4T-", ex1.Get(url));
        }

        [Fact]
        public void Compile_sends_marks_far_apart_to_the_third_examiner_and_grades_after_the_third_marks()
        {
            // T4TS1's examiners gave 40 and 44, T4TS2's 20 and 50.
            Course(3603, 2, 0, 24, 40, 44, 18, 20, 50);
            var head = Site.As("t4thead");
            // The draft compile sets IS_FINAL 1 on both rows and THIRD_EXAMINER_NEED only on 3731,
            // whose marks differ by 30, not on 3730 with 4.
            Submit(head, "/Compilemarks/Create/3603", "is_final=1");
            Assert.Equal(new[] { "1", "0", "1", "1" }, new[] { Col("IS_FINAL", 3730), Col("THIRD_EXAMINER_NEED", 3730), Col("IS_FINAL", 3731), Col("THIRD_EXAMINER_NEED", 3731) });
            var ex3 = Site.As("t4tex3");
            // The third examiner's form lists only the student who needs a third mark.
            var page = ex3.Get("/Exammarksentry/Create/3603");
            Assert.Contains("T4TS2", page);
            Assert.DoesNotContain("T4TS1", page);
            // Only THIRD_EXAMINER_MARKS[] is replaced, so the page's own ID input for 3731 goes
            // along.
            Submit(ex3, "/Exammarksentry/Create/3603", "is_final=2", "THIRD_EXAMINER_MARKS[]=48");
            Assert.Equal(new[] { "48.00", "20.00", "50.00", "2" }, new[] { "THIRD_EXAMINER_MARKS", "FIRST_EXAMINER_MARKS", "SECOND_EXAMINER_MARKS", "IS_FINAL_THIRD_EXAMINER" }.Select(c => Col(c, 3731)));
            Submit(head, "/Compilemarks/Create/3603", "is_final=2");
            // 49 is (48 + 50) / 2, the third mark with the nearer earlier one, and 18 + 49 = 67 is
            // B+; row 3730 has (40 + 44) / 2 = 42, 24 + 42 = 66, also B+.
            Assert.Equal(new[] { "49.00", "67.00", "B+", "2" }, new[] { "AVG_MARKS", "TOTAL_MARKS", "LETTER_GRADE", "IS_FINAL" }.Select(c => Col(c, 3731)));
            Assert.Equal(new[] { "66.00", "B+" }, new[] { Col("TOTAL_MARKS", 3730), Col("LETTER_GRADE", 3730) });
        }

        [Fact]
        public void Committee_head_compiles_supplementary_marks()
        {
            // supple = 1 makes the section supplementary, which the supplementary compile lists.
            Course(3604, 2, 1, 25, 52, 60, 21, 30, 32);
            var head = Site.As("t4thead");
            Assert.Contains("T4T-3604", head.Get("/Supplementary/CompileSupmarks/Index"));
            Assert.Contains("\"COURSE_CODE\":\"T4T-3604\"", head.Get("/Supplementary/CompileSupmarks/get_courses"));
            Assert.Contains("T4T BSc Mathematics", head.Get("/Supplementary/CompileSupmarks/get_programme?FACULTY_ID=3600&DEPARTMENT_ID=3600"));
            Submit(head, "/Supplementary/CompileSupmarks/Create/3604", "is_final=2");
            var columns = new[] { "SUPL_INTERNAL_MARKS", "SUPL_AVG_MARKS", "TOTAL_MARKS_SUPL", "LETTER_GRADE_SUPL", "GRADE_POINT_SUPL", "IS_SUPPLE_FINAL", "CREDIT_EARNED_SUPL" };
            // Same sums as the regular compile, stored in the supplementary columns;
            // SUPL_INTERNAL_MARKS reads back without decimals, unlike the other mark columns.
            Assert.Equal(new[] { "25", "56.00", "81.00", "A+", "4.00", "2", "3.00" }, columns.Select(c => Col(c, 3740)));
            Assert.Equal(new[] { "21", "31.00", "52.00", "C+", "2.50", "2", "3.00" }, columns.Select(c => Col(c, 3741)));
        }

        [Fact]
        public void Excel_import_fills_the_examiner_s_marks_from_an_uploaded_workbook_and_asks_for_a_file_when_none_is_chosen()
        {
            Course(3605);
            var ex1 = Site.As("t4tex1");
            // An empty upload gets the Please select file message.
            Assert.Contains("Please select file", Upload(ex1, 3605, new byte[0]));
            // Rows are student ID then marks; T4TS9 matches no row of the course.
            var workbook = Xlsx(new[] { "STUDENT_ID", "INTERNAL_MARKS", "FIRST_EXAMINER_MARKS" }, new[] { "T4TS1", "24", "40" }, new[] { "T4TS9", "11", "11" }, new[] { "T4TS2", "18", "20" });
            // Posted without an antiforgery token, the import fails and row 3750 stays 0.00.
            Assert.False(ex1.Http.PostAsync("/Exammarksentry/Importmarks/3605", Form(workbook)).Result.IsSuccessStatusCode);
            Assert.Equal("0.00", Col("FIRST_EXAMINER_MARKS", 3750));
            // The first examiner's internal marks land in INTERNAL_MARKS_FIRST_EXAMINER even with
            // two examiners.
            Upload(ex1, 3605, workbook);
            Upload(Site.As("t4tex2"), 3605, Xlsx(new[] { "STUDENT_ID", "SECOND_EXAMINER_MARKS" }, new[] { "T4TS1", "44" }, new[] { "T4TS2", "50" }));
            Assert.Equal(new[] { "24.00", "40.00", "44.00", "18.00", "20.00", "50.00" },
                new[] { 3750, 3751 }.SelectMany(r => new[] { Col("INTERNAL_MARKS_FIRST_EXAMINER", r), Col("FIRST_EXAMINER_MARKS", r), Col("SECOND_EXAMINER_MARKS", r) }));
        }

        /// <summary>
        /// Takes the antiforgery token from the import page, adds it to the multipart body and
        /// posts the file.
        /// </summary>
        static string Upload(Site site, int course, byte[] file)
        {
            var content = Form(file);
            content.Add(new StringContent(Site.Token(site.Get("/Exammarksentry/Importmarks/" + course))), "__RequestVerificationToken");
            return site.Send("/Exammarksentry/Importmarks/" + course, content);
        }

        static MultipartFormDataContent Form(byte[] file)
        {
            var content = new MultipartFormDataContent();
            // An empty array sends a plain empty field named file instead of a file part.
            if (file.Length > 0) content.Add(new ByteArrayContent(file), "file", "marks.xlsx"); else content.Add(new StringContent(""), "file");
            return content;
        }

        /// <summary>
        /// Builds a minimal .xlsx in memory: one sheet named Marks with every cell an inline
        /// string, so marks travel as text.
        /// </summary>
        static byte[] Xlsx(params string[][] rows)
        {
            const string main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main", rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
                foreach (var (name, xml) in new[] {
                    ("xl/workbook.xml", $"<workbook xmlns=\"{main}\" xmlns:r=\"{rel}\"><sheets><sheet name=\"Marks\" sheetId=\"1\" r:id=\"s1\"/></sheets></workbook>"),
                    ("xl/_rels/workbook.xml.rels", $"<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"s1\" Type=\"{rel}/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>"),
                    ("xl/worksheets/sheet1.xml", $"<worksheet xmlns=\"{main}\"><sheetData>" + string.Concat(rows.Select(r => "<row>" + string.Concat(r.Select(v => $"<c t=\"inlineStr\"><is><t>{v}</t></is></c>")) + "</row>")) + "</sheetData></worksheet>") })
                    using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                        writer.Write(xml);
            // The archive writes its directory when disposed, so the bytes are read after the
            // using; ToArray still works on the closed MemoryStream.
            return stream.ToArray();
        }

        [Fact]
        public void Mark_list_pdf_lists_the_course_s_students_with_their_marks_and_its_viewer_shows_it()
        {
            Course(3606, 2, 0, 25, 52, 60, 21, 30, 32);
            var ex1 = Site.As("t4tex1");
            var text = Site.PdfText(ex1.GetBytes(ex1.Frame("/Exammarksentry/Viewer/3606"), "application/pdf"));
            // Each line shows the student ID, a 0 and the first examiner's mark.
            Assert.Matches("T4TS1 +0 +52.00", text);
            Assert.Matches("T4TS2 +0 +30.00", text);
        }
    }
}
