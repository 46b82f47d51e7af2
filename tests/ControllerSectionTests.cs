/*
 * Exercises the controller-section result pages over exam data that the static constructor seeds
 * once for the class: a program with four courses, three students, their semester offers, compiled
 * grades and an exam committee. Each test logs in as t6user and reads JSON, HTML or PDF text from
 * the exam report, mark sheet, balam book, provisional certificate and tabulation endpoints. The
 * seeded points and credits fix every expected figure: 5001's first semester gives TPS 3×4 + 2×3.5
 * = 19 over 5 credits, its second 3×3 + 2×3 = 15. Json, Pdf and Book are the shared fetch helpers.
 */
using System.Text.Json;

namespace IUMS.Tests
{
    // Controller-section documents over two students' compiled marks of both semesters of level 1 (exam year 2025)
    // and a third student's of its second semester only.
    public class ControllerSectionTests
    {
        const string C = "/ControllerSection/";
        /// <summary>
        /// Identity IDs of the seeded faculty, department, program and admission session, set by
        /// the static constructor and used in the tests' URLs and forms.
        /// </summary>
        static int F, D, P, S;

        /// <summary>
        /// Runs once before the first test; it first deletes rows left by an earlier run, found by
        /// the T6 names and codes, the student IDs and session 5024, so the inserts below do not
        /// duplicate them.
        /// </summary>
        static ControllerSectionTests()
        {
            // Result rows are deleted before offers, students and courses, and the program before
            // the department and faculty whose IDs it holds.
            foreach (var t in new[] { "ACA_SEMESTER_STD_COURSE WHERE COURSE_CODE LIKE 'T6C%'", "ACA_SEMESTER_OFFER_STD WHERE STUDENT_ID IN ('5001','5002','5003')",
                "ACADEMIC_STUDENT_PERSONAL WHERE STUDENT_ID IN ('5001','5002','5003')", "MASTER_COURSE WHERE COURSE_CODE LIKE 'T6C%'", "ACA_EXAM_COMMITTEE WHERE COMMITTEE_HEAD='T6 Head'",
                "MASTER_ACADEMIC_PROGRAM WHERE PROGRAM_NAME='T6 Programme'", "MASTER_DEPARTMENT WHERE DEPARTMENT_NAME='T6 Dept'", "MASTER_FACULTY WHERE FACULTY_NAME='T6 Faculty'",
                "MASTER_APPLICANT_SESSION WHERE APPLICANT_SESSION=5024" })
                Site.Sql("DELETE FROM " + t);
            // Each parent is inserted and its new ID read back with MAX(ID) by name, because the
            // child rows take it as a parameter.
            Site.Sql("INSERT INTO MASTER_FACULTY (FACULTY_NAME,STATUS) VALUES ('T6 Faculty',1)");
            F = Id("SELECT MAX(ID) FROM MASTER_FACULTY WHERE FACULTY_NAME='T6 Faculty'");
            Site.Sql("INSERT INTO MASTER_DEPARTMENT (DEPARTMENT_NAME,FACULTY_ID,STATUS) VALUES ('T6 Dept',@p0,1)", F);
            D = Id("SELECT MAX(ID) FROM MASTER_DEPARTMENT WHERE DEPARTMENT_NAME='T6 Dept'");
            Site.Sql("INSERT INTO MASTER_ACADEMIC_PROGRAM (PROGRAM_NAME,FACULTY_ID,DEPARTMENT_ID) VALUES ('T6 Programme',@p0,@p1)", F, D);
            P = Id("SELECT MAX(ID) FROM MASTER_ACADEMIC_PROGRAM WHERE PROGRAM_NAME='T6 Programme'");
            Site.Sql("INSERT INTO MASTER_APPLICANT_SESSION (APPLICANT_SESSION) VALUES (5024)");
            S = Id("SELECT MAX(ID) FROM MASTER_APPLICANT_SESSION WHERE APPLICANT_SESSION=5024");
            // Two courses per semester of level 1; the tests expect them in ORDER_BY order, T6C101
            // before T6C102.
            Site.Sql("INSERT INTO MASTER_COURSE (COURSE_CODE,COURSE_NAME,COURSE_CREDIT,SEMESTER_ID,LEVEL_ID,YEAR,PROGRAM_ID,ORDER_BY,FULL_MARKS,STATUS) VALUES " +
                "('T6C101','T6 Algebra','3',1,1,2025,@p0,1,100,1),('T6C102','T6 Physics','2',1,1,2025,@p0,2,100,1),('T6C201','T6 Calculus','3',2,1,2025,@p0,1,100,1),('T6C202','T6 Chemistry','2',2,1,2025,@p0,2,100,1)", P);
            Site.Sql("INSERT INTO ACADEMIC_STUDENT_PERSONAL (STUDENT_ID,FULL_NAME,FACULTY_ID,DEPARTMENT_ID,PROGRAM_ID,SESSION_ID,REG_NO,ROLL) VALUES " +
                "('5001','Tahmid Sixone',@p0,@p1,@p2,@p3,95001,1),('5002','Rumana Sixtwo',@p0,@p1,@p2,@p3,95002,2),('5003','Nabila Sixthree',@p0,@p1,@p2,@p3,95003,3)", F, D, P, S);
            // Every student gets offers for both semesters, 5003 included, though only its second
            // semester gets results.
            Site.Sql("INSERT INTO ACA_SEMESTER_OFFER_STD (STUDENT_ID,PROGRAM_ID,SEMESTER_ID,YEAR,SESSION_ID,LEVEL_ID) VALUES " +
                "('5001',@p0,1,'2025',@p1,1),('5001',@p0,2,'2025',@p1,1),('5002',@p0,1,'2025',@p1,1),('5002',@p0,2,'2025',@p1,1),('5003',@p0,1,'2025',@p1,1),('5003',@p0,2,'2025',@p1,1)", P, S);
            // This head is printed as chairman on the balam book PDF.
            Site.Sql("INSERT INTO ACA_EXAM_COMMITTEE (COMMITTEE_HEAD,MEMBER1,PROGRAM_ID,SEMESTER_ID,YEAR,STATUS) VALUES ('T6 Head','T6 Member',@p0,1,2025,1)", P);
            // student semester course internal marks letter point credit-earned
            foreach (var r in new[] { "5001 1 T6C101 25 60 A+ 4 3", "5001 1 T6C102 22 50 A- 3.5 2", "5001 2 T6C201 20 42 B 3 3", "5001 2 T6C202 20 41 B 3 2",
                "5002 1 T6C101 25 58 A+ 4 3", "5002 1 T6C102 10 20 F 0 0", "5002 2 T6C201 18 34 C+ 2.5 3", "5002 2 T6C202 18 33 C+ 2.5 2",
                "5003 2 T6C201 20 40 B 3 3", "5003 2 T6C202 20 40 B 3 2" })
                Site.Sql("INSERT INTO ACA_SEMESTER_STD_COURSE (SEMESTER_STUDENT_ID,COURSE_CODE,SEMESTER_ID,PROGRAM_ID,YEAR,LEVEL_ID,SESSION_ID,IS_FINAL,INTERNAL_MARKS,AVG_MARKS,TOTAL_MARKS,LETTER_GRADE,GRADE_POINT,CREDIT_EARNED) " +
                    "SELECT ID,@p2,SEMESTER_ID,PROGRAM_ID,2025,1,SESSION_ID,2,@p3,@p4,@p3+@p4,@p5,@p6,@p7 FROM ACA_SEMESTER_OFFER_STD WHERE STUDENT_ID=@p0 AND SEMESTER_ID=@p1 AND PROGRAM_ID=@p8", r.Split(' ').Append(P + "").ToArray());
            // 5002 failed T6C102 and passed its supplementary exam with B
            Site.Sql("UPDATE ACA_SEMESTER_STD_COURSE SET SUPL_AVG_MARKS=40,TOTAL_MARKS_SUPL=50,LETTER_GRADE_SUPL='B',GRADE_POINT_SUPL=3,CREDIT_EARNED_SUPL=2 WHERE COURSE_CODE='T6C102' AND INTERNAL_MARKS=10");
            // Creates t6user, the login every test uses, passing the seeded faculty and department
            // IDs.
            Site.User("t6user", 1, F, D);
        }

        /// <summary>
        /// Converts the query's single value, here a MAX(ID), to int.
        /// </summary>
        static int Id(string sql) => Convert.ToInt32(Site.Scalar(sql));

        /// <summary>
        /// Parses the body and returns its root, which callers index as an array or read as an
        /// object.
        /// </summary>
        static JsonElement Json(Site site, string url) => JsonDocument.Parse(site.Get(url)).RootElement;

        /// <summary>
        /// GET fetches through GetBytes with the expected type; POST sends a URL-encoded form and
        /// checks the application/pdf content type itself. Both return the extracted text.
        /// </summary>
        static string Pdf(Site site, string url, string method = "GET", string form = null)
        {
            byte[] bytes;
            if (method == "GET") bytes = site.GetBytes(url, "application/pdf");
            else
            {
                // Result blocks on the call, keeping the helper synchronous like the tests.
                var response = site.Http.PostAsync(url, new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
                Assert.Equal("application/pdf", response.Content.Headers.ContentType?.MediaType);
                bytes = response.Content.ReadAsByteArrayAsync().Result;
            }
            return Site.PdfText(bytes, "");
        }

        [Fact]
        public void Exam_report_lists_each_students_semester_tally_and_prints_its_screen()
        {
            var site = Site.As("t6user");
            var page = site.Get(C + "ExamReportCS");
            Assert.Contains("T6 Faculty", page);
            Assert.Contains("T6 Dept", site.Get(C + "ExamReportCS/get_dept?FACULTY_ID=" + F));
            Assert.Contains("T6 Programme", site.Get(C + "ExamReportCS/get_programme?FACULTY_ID=" + F + "&DEPARTMENT_ID=" + D));
            // Semester 1 of level 1 in 2025 holds T6C101 and T6C102.
            var r = Json(site, C + "ExamReportCS/get_result?PROGRAM_ID=" + P + "&LEVEL_ID=1&SEMESTER_ID=1&YEAR=2025");
            Assert.Equal(new[] { "T6C101", "T6C102" }, r.GetProperty("subject").EnumerateArray().Select(x => x.GetProperty("COURSE_CODE").GetString()));
            var first = r.GetProperty("tabulation")[0];
            Assert.Equal("5001", first.GetProperty("STUDENT_ID").GetString());
            // TPS weights points by credit, 3×4 + 2×3.5 = 19, while AVG_POINT is the plain mean (4
            // + 3.5) / 2 = 3.75, not 19 / 5.
            Assert.Equal(19m, first.GetProperty("TALLY").GetProperty("TPS").GetDecimal());
            Assert.Equal(3.75m, first.GetProperty("TALLY").GetProperty("AVG_POINT").GetDecimal());
            // The tally falls in grade A with remark Excellent.
            Assert.Equal("A", first.GetProperty("GPL").GetString());
            Assert.Equal("Excellent", first.GetProperty("REMARKS").GetString());
            // PrintPdf takes no parameters; it is requested after get_result in the same session.
            Assert.Contains("Exam Report", Pdf(site, C + "ExamReportCS/PrintPdf"));
        }

        [Fact]
        public void Mark_sheet_finds_the_student_shows_the_semester_result_and_prints_it_with_a_qr_code()
        {
            var site = Site.As("t6user");
            Assert.Contains("Mark Sheet", site.Get(C + "Marksheet"));
            // The prefix matches part of the full name Rumana Sixtwo, and the response carries her
            // student ID.
            Assert.Contains("\"STUDENT_ID\":\"5002\"", site.Get(C + "Marksheet/get_student?Prefix=Sixtwo"));
            Assert.Equal(2, Json(site, C + "Marksheet/get_semester?LEVEL_ID=1").GetArrayLength());
            var r = Json(site, C + "Marksheet/get_result?STUDENT_ID=5001&SEMESTER_ID=1&YEAR=2025&LEVEL_ID=1")[0];
            Assert.Equal("Tahmid Sixone", r.GetProperty("stdInfo").GetProperty("FULL_NAME").GetString());
            Assert.Equal(2, r.GetProperty("tabulationsheet").GetArrayLength());
            Assert.Equal(19m, r.GetProperty("tabulationsummery").GetProperty("TPS").GetDecimal());
            // EC adds the credits earned, 3 + 2, beside the same TPS 19 as the exam report.
            Assert.Equal(5m, r.GetProperty("tabulationsummery").GetProperty("EC").GetDecimal());
            Assert.Equal("A", r.GetProperty("gplvalue").GetString());
            Assert.Equal("Excellent", r.GetProperty("remarks").GetString());
            // An unknown student yields an empty JSON array, not an error.
            Assert.Equal("[]", site.Get(C + "Marksheet/get_result?STUDENT_ID=5999&SEMESTER_ID=1&YEAR=2025&LEVEL_ID=1"));
            // The parameter lists student, semester, year and level; the test takes an image
            // object in the raw PDF bytes as the QR code.
            var src = site.Frame(C + "Marksheet/Viewer?parameter=5001,1,2025,1");
            var bytes = site.GetBytes(src, "application/pdf");
            Assert.Contains("/Subtype /Image", System.Text.Encoding.ASCII.GetString(bytes));
            var text = Pdf(site, src);
            Assert.Contains("Tahmid Sixone", text);
            Assert.Contains("T6 Physics", text);
            Assert.Contains("Remarks: Excellent", text);
        }

        [Fact]
        public void Yearly_remark_averages_the_two_semesters_of_the_level()
        {
            var site = Site.As("t6user");
            // Four elements come back and the fourth is the remark: 5001's year is (19 + 15) / 10
            // = 3.40, Good.
            var r = Json(site, C + "Marksheet/get_yearly_result?STUDENT_ID=5001&YEAR=2025&LEVEL_ID=1");
            Assert.Equal(4, r.GetArrayLength());
            Assert.Equal("Good", r[3].GetString());
            // 5002's year counts the supplementary B: (18 + 12.5) / 10 = 3.05, Satisfactory.
            Assert.Equal("Satisfactory", Json(site, C + "Marksheet/get_yearly_result?STUDENT_ID=5002&YEAR=2025&LEVEL_ID=1")[3].GetString());
            // An empty semester prints the whole level, each semester heading above its own
            // courses.
            var text = Pdf(site, C + "Marksheet/ExportPdf?parameter=5001,,2025,1");
            Assert.True(text.IndexOf("1st Semester") < text.IndexOf("T6 Algebra") && text.IndexOf("2nd Semester") < text.IndexOf("T6 Calculus"), text);
            Assert.Contains("Remarks: Good", text);
        }

        [Fact]
        public void Mark_sheet_of_a_student_with_results_in_one_semester_averages_that_one_and_an_unknown_student_is_not_found()
        {
            var site = Site.As("t6user");
            // 5003 has an offer for semester 1 but no results, so the sheet is empty and EC is 0
            // rather than the call failing.
            var r = Json(site, C + "Marksheet/get_result?STUDENT_ID=5003&SEMESTER_ID=1&YEAR=2025&LEVEL_ID=1")[0];
            Assert.Equal(0, r.GetProperty("tabulationsheet").GetArrayLength());
            Assert.Equal(0m, r.GetProperty("tabulationsummery").GetProperty("EC").GetDecimal());
            // Only semester 2 counts: 15 / 5 = 3.00, Satisfactory.
            Assert.Equal("Satisfactory", Json(site, C + "Marksheet/get_yearly_result?STUDENT_ID=5003&YEAR=2025&LEVEL_ID=1")[3].GetString());
            var text = Pdf(site, C + "Marksheet/ExportPdf?parameter=5003,,2025,1");
            Assert.True(text.IndexOf("2nd Semester") < text.IndexOf("T6 Calculus") && !text.Contains("1st Semester"), text);
            Assert.Contains("Remarks: Satisfactory", text);
            // A semester with no courses still prints the student's name.
            Assert.Contains("Nabila Sixthree", Pdf(site, C + "Marksheet/ExportPdf?parameter=5003,1,2025,1"));
            // Unknown students, and the tabulation PDF with no student at all, give 404.
            foreach (var url in new[] { "Marksheet/ExportPdf?parameter=5999,,2025,1", "ProvisionalCertificate/certificatePdf/?studentid=5999",
                "TabulationSheetCont/tabulationPdf/?studentid=5999", "TabulationSheetCont/tabulationPdf" })
                Assert.Equal(System.Net.HttpStatusCode.NotFound, site.Http.GetAsync(C + url).Result.StatusCode);
        }

        [Fact]
        public void Supplementary_marks_count_when_higher_than_the_regular_ones()
        {
            var site = Site.As("t6user");
            // The seeded supplementary average 40, grade B and credit 2 replace the regular 20 and
            // F of 5002's T6C102, the only row with internal marks 10.
            var r = Json(site, C + "Marksheet/get_result?STUDENT_ID=5002&SEMESTER_ID=1&YEAR=2025&LEVEL_ID=1")[0];
            var physics = r.GetProperty("tabulationsheet")[1];
            Assert.Equal(40m, physics.GetProperty("AVG_MARKS").GetDecimal());
            Assert.Equal("B", physics.GetProperty("LETTER_GRADE").GetString());
            Assert.Equal(2m, physics.GetProperty("CREDIT_EARNED").GetDecimal());
            // With B's 3 points: (3×4 + 2×3) / 5 = 3.6, which gives A-.
            Assert.Equal("A-", r.GetProperty("gplvalue").GetString());
            // The balam book shows the internal 10 added to the supplementary 40.
            Assert.Contains("10.00 + 40.00", Book(site));
        }

        [Fact]
        public void Balam_book_shows_the_sessions_results_on_screen_and_as_an_a1_pdf_with_header_and_footer()
        {
            var site = Site.As("t6user");
            site.Get(C + "Balambook");
            Assert.Contains("T6 Dept", site.Get(C + "Balambook/get_dept?FACULTY_ID=" + F));
            Assert.Contains("T6 Programme", site.Get(C + "Balambook/get_programme?FACULTY_ID=" + F + "&DEPARTMENT_ID=" + D));
            // 3.80 A is 19 / 5 for 5001's first semester; 3.40 B+ Good is its year, 34 / 10.
            var page = Book(site);
            Assert.Contains("Tahmid Sixone", page);
            Assert.Contains("<td>3.80</td><td>A</td>", page);
            Assert.Contains("<td>3.40</td><td>B+</td><td>Good</td>", page);
            // Same fields as Book, with YEAR carrying the session ID S, not the exam year.
            var text = Pdf(site, C + "Balambook/Printpdf", "POST", "FACULTY_ID=" + F + "&DEPARTMENT_ID=" + D + "&PROGRAM_ID=" + P + "&YEAR=" + S);
            Assert.Contains("Rumana Sixtwo", text);
            Assert.Contains("T6 Chemistry", text);
            Assert.Contains("T6 Head (chairman)", text);
            // One B+ (5001) and two B (5002 at 3.05, 5003 at 3.00).
            Assert.Contains("Students\nB+\n\n1\n\nB\n\n2\n", text);
            Assert.Contains("Balam Book", site.Get(C + "Balampartial"));
        }

        [Fact]
        public void Result_statistics_count_the_students_by_final_letter_grade()
        {
            var site = Site.As("t6user");
            var page = Book(site);
            // Students are counted by their year's final letter.
            Assert.Contains("<tr><td>B+</td><td>1</td></tr>", page);
            Assert.Contains("<tr><td>B</td><td>2</td></tr>", page);
            // Fetched by a new Site that has not logged in, with program, exam year and session in
            // the query.
            page = new Site().Get(C + "Balampartial/Header?program_id=" + P + "&course_year=2025&ac_session_id=" + S);
            Assert.Contains("<tr><td>B+</td><td>1</td></tr>", page);
            Assert.Contains("<tr><td>B</td><td>2</td></tr>", page);
            Assert.Contains("T6 Algebra", page);
        }

        [Fact]
        public void Provisional_certificate_prints_the_students_cgpa_with_its_footer()
        {
            var site = Site.As("t6user");
            site.Get(C + "ProvisionalCertificate");
            Assert.Contains("/ControllerSection/ProvisionalCertificate/certificatePdf/?studentid=5002\"", site.Get(C + "ProvisionalCertificate/Viewer?student_id=5002"));
            var text = Pdf(site, C + "ProvisionalCertificate/certificatePdf/?studentid=5002");
            Assert.Contains("Rumana Sixtwo", text);
            // 3.05 is 5002's year figure with the supplementary grade counted.
            Assert.Contains("CGPA 3.05 (B, Satisfactory)", text);
            Assert.Contains("Vice-Chancellor", text);
        }

        [Fact]
        public void Student_tabulation_prints_all_semesters_from_its_viewer()
        {
            var site = Site.As("t6user");
            site.Get(C + "TabulationSheetCont");
            // Frame gives the PDF address that the viewer page embeds.
            var src = site.Frame(C + "TabulationSheetCont/Viewer?student_id=5001");
            var text = Pdf(site, src);
            Assert.Contains("Tahmid Sixone", text);
            Assert.Contains("T6 Algebra", text);
            Assert.Contains("T6 Calculus", text);
            // 3.40 is 34 / 10 over both semesters, as in the yearly remark.
            Assert.Contains("CGPA: 3.40, B+, Good", text);
        }

        [Fact]
        public void Landing_pages_open()
        {
            var site = Site.As("t6user");
            Assert.Contains("<h2>Academic Transcript</h2>", site.Get(C + "AcademicTranscript"));
            Assert.Contains("<h2>Provisional Certificate</h2>", site.Get(C + "Provitionalceritficate"));
            Assert.Contains("<h2>Controller Section</h2>", site.Get(C + "Default"));
            Assert.Contains("<h2>Academic Section</h2>", site.Get("/AcademicSection/Academic"));
            Assert.Contains("<h2>HR Payroll</h2>", site.Get("/HRM/Hr_payroll"));
        }

        /// <summary>
        /// Posts the balam book search for the seeded faculty, department and program, with session
        /// S as YEAR, and returns the HTML.
        /// </summary>
        static string Book(Site site) => site.Send(C + "Balambook/SearchResult", new FormUrlEncodedContent(new Dictionary<string, string>
            { ["FACULTY_ID"] = F + "", ["DEPARTMENT_ID"] = D + "", ["PROGRAM_ID"] = P + "", ["YEAR"] = S + "" }));
    }
}
