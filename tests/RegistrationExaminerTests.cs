/*
 * Drives the student registration screen and the main and supplementary examiner assignment
 * screens through a logged-in client, then checks the resulting rows straight in the database.
 * Each test starts with Fixture, which clears earlier T3 registration and examiner rows, upserts
 * the faculty-to-teacher master data and returns a client logged in as the committee head.
 * Register and Assign build the screens' posts. Submit replays a rendered edit or delete form.
 * Linked, Examiners and Site.Scalar read back counts and examiner columns. The tests reuse fixed
 * ids and codes, so they depend on running one at a time against the same database.
 */
using System.Text.RegularExpressions;

namespace IUMS.Tests
{
    public class RegistrationExaminerTests
    {
        [Fact]
        public void Registering_a_session_gives_each_student_an_offer_row_and_the_programmes_courses()
        {
            var site = Fixture();
            // Each lookup the Create screen loads on request is checked in turn: faculties, then
            // departments, programmes, and the semesters offered for level 1.
            Assert.Contains("T3 Faculty", site.Get("/Stdreg/Create"));
            Assert.Contains("T3 Dept", site.Get("/Stdreg/get_dept?FACULTY_ID=3100"));
            Assert.Contains("T3 Program", site.Get("/Stdreg/get_programme?FACULTY_ID=3100&DEPARTMENT_ID=3100"));
            Assert.Contains("2nd Semester", site.Get("/Stdreg/get_semester?LEVEL_ID=1"));
            // Both fixture students are offered because they share faculty, department, programme
            // and session 3100.
            Lists(site.Get("/Stdreg/get_students?FACULTY_ID=3100&DEPARTMENT_ID=3100&PROGRAM_ID=3100&SESSION_ID=3100"), "T3-S1", "T3-S2");
            // The screen answers its post with a JSON string, quotes included; with both students
            // checked, 2 students × 2 courses give 4 linked course rows.
            Assert.Equal("\"true\"", Register(site, "1"));
            Assert.Equal(4L, Linked());
            Lists(site.Get("/Stdreg/Index?SEMESTER_ID=1&YEAR=2025&FULL_NAME=T3+Student"), "T3-S1", "T3-S2");
            // Scalar returns the ID as an object, which is appended to the URLs and passed back as
            // @p0 below.
            var id = Site.Scalar("SELECT ID FROM ACA_SEMESTER_OFFER_STD WHERE STUDENT_ID='T3-S2'");
            Assert.Contains("T3 Student Two", site.Get("/Stdreg/Details/" + id));
            // Submit reposts the edit form as rendered, so every other field keeps its stored
            // value, and STATUS must still read 1 afterwards.
            Submit(site, "/Stdreg/Edit/" + id, "YEAR", "2026");
            Assert.Equal("2026|1", Site.Scalar("SELECT CONCAT_WS('|', YEAR, STATUS) FROM ACA_SEMESTER_OFFER_STD WHERE ID=@p0", id));
            // With no field named, the delete confirmation form is posted unchanged.
            Submit(site, "/Stdreg/Delete/" + id);
            Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM ACA_SEMESTER_OFFER_STD WHERE ID=@p0", id));
        }

        [Fact]
        public void Registering_again_adds_no_second_offer_or_course_row()
        {
            var site = Fixture();
            // Skipping the second student still leaves two offer rows for T3-S%, yet only two
            // linked course rows, which is one student's two courses.
            Register(site, "0");
            Assert.Equal(2L, Site.Scalar("SELECT COUNT(*) FROM ACA_SEMESTER_OFFER_STD WHERE STUDENT_ID LIKE 'T3-S%'"));
            Assert.Equal(2L, Linked());
            // Two more registrations of both students must fill in the missing courses without
            // duplicating anything: still 2 offer rows, and 4 course rows, all of them linked.
            Register(site, "1");
            Register(site, "1");
            Assert.Equal(2L, Site.Scalar("SELECT COUNT(*) FROM ACA_SEMESTER_OFFER_STD WHERE STUDENT_ID LIKE 'T3-S%'"));
            Assert.Equal(4L, Site.Scalar("SELECT COUNT(*) FROM ACA_SEMESTER_STD_COURSE WHERE COURSE_CODE LIKE 'T3-C%'"));
            Assert.Equal(4L, Linked());
        }

        [Fact]
        public void The_committee_head_assigns_examiners_to_the_committees_courses()
        {
            var site = Fixture();
            Assert.Contains("T3 Program", site.Get("/AssignExaminer/Create"));
            Assert.Contains("T3 Dept", site.Get("/AssignExaminer/get_dept?FACULTY_ID=3100"));
            Assert.Contains("T3 Program", site.Get("/AssignExaminer/get_programme?FACULTY_ID=3100&DEPARTMENT_ID=3100"));
            // The course lookup for semester 1 of 2025 lists both fixture courses, and the teacher
            // search by the prefix T3-T finds the teachers by name.
            Lists(site.Get("/AssignExaminer/get_courses?FACULTY_ID=3100&DEPARTMENT_ID=3100&PROGRAM_ID=3100&SEMESTER_ID=1&YEAR=2025"), "T3-C1", "T3-C2");
            Assert.Contains("T3 Teacher Two", site.Get("/AssignExaminer/GetTeachers?Prefix=T3-T"));
            // T3-C1 gets T3-T1, T3-T2 and T3-T3 as first, second and third examiner, T3-C2 the
            // same teachers rotated; the response page lists both courses.
            Lists(Assign(site, "/AssignExaminer", "T3-T1,T3-T2,T3-T3", "T3-T2,T3-T3,T3-T1"), "T3-C1", "T3-C2");
            var id = Site.Scalar("SELECT ID FROM MASTER_SECTION_COURSE WHERE COURSE_CODE='T3-C1'");
            Assert.Contains("T3-T3", site.Get("/AssignExaminer/Details/" + id));
            // Changing only the second examiner turns T3-C1's T3-T1|T3-T2|T3-T3 into
            // T3-T1|T3-T1|T3-T3, while the other posted-back fields, such as DEPARTMENT_ID, keep
            // their values.
            Submit(site, "/AssignExaminer/Edit/" + id, "SUB_TEACHER", "T3-T1");
            Assert.Equal("T3-T1|T3-T1|T3-T3", Examiners("T3-C1"));
            // The expected value is the decimal 3100m, so the assertion only passes if the column
            // is read back as a decimal.
            Assert.Equal(3100m, Site.Scalar("SELECT DEPARTMENT_ID FROM MASTER_SECTION_COURSE WHERE ID=@p0", id));
            Submit(site, "/AssignExaminer/Delete/" + id);
            Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM MASTER_SECTION_COURSE WHERE ID=@p0", id));
        }

        [Fact]
        public void Examiners_land_in_their_own_columns_and_reassigning_updates_the_same_row()
        {
            var site = Fixture();
            // Only T3-C2 is posted at first, which creates its row.
            Assign(site, "/AssignExaminer", null, "T3-T1,T3-T2,T3-T3");
            Assert.Equal("T3-T1|T3-T2|T3-T3", Examiners("T3-C2"));
            // Reposting both courses with ID 0 rotates the examiners. The count of 2 below shows
            // that T3-C2's existing row was updated rather than duplicated, and that T3-C1 gained
            // one new row.
            Assign(site, "/AssignExaminer", "T3-T2,T3-T3,T3-T1", "T3-T3,T3-T1,T3-T2");
            Assert.Equal("T3-T2|T3-T3|T3-T1", Examiners("T3-C1"));
            Assert.Equal("T3-T3|T3-T1|T3-T2", Examiners("T3-C2"));
            Assert.Equal(2L, Site.Scalar("SELECT COUNT(*) FROM MASTER_SECTION_COURSE WHERE COURSE_CODE LIKE 'T3-C%'"));
        }

        [Fact]
        public void Supplementary_examiners_are_kept_in_rows_of_their_own()
        {
            var site = Fixture();
            // The supplementary screens sit under a longer path but offer the same lookups as the
            // main screen.
            const string sup = "/Supplementary/AssignSupExaminer";
            Assert.Contains("T3 Program", site.Get(sup + "/Create"));
            Assert.Contains("T3 Dept", site.Get(sup + "/get_dept?FACULTY_ID=3100"));
            Assert.Contains("T3 Program", site.Get(sup + "/get_programme?FACULTY_ID=3100&DEPARTMENT_ID=3100"));
            Lists(site.Get(sup + "/get_courses?FACULTY_ID=3100&DEPARTMENT_ID=3100&PROGRAM_ID=3100&SEMESTER_ID=1&YEAR=2025"), "T3-C1", "T3-C2");
            Assert.Contains("T3 Teacher Two", site.Get(sup + "/GetTeachers?Prefix=T3-T"));
            // A main-exam row for T3-C1 is created first so the next post can be shown to leave it
            // untouched.
            Assign(site, "/AssignExaminer", "T3-T1,T3-T2,T3-T3", null);
            Lists(Assign(site, sup, "T3-T2,T3-T3,T3-T1", "T3-T3,T3-T1,T3-T2"), "T3-C1", "T3-C2");
            Assert.Equal("T3-T1|T3-T2|T3-T3", Examiners("T3-C1"));
            // Passing supple 1 reads the IS_SUPPLE=1 row, which is kept apart from the main row
            // read just above.
            Assert.Equal("T3-T2|T3-T3|T3-T1", Examiners("T3-C1", 1));
            var id = Site.Scalar("SELECT ID FROM MASTER_SECTION_COURSE WHERE COURSE_CODE='T3-C2' AND IS_SUPPLE=1");
            Assert.Contains("T3-T3", site.Get(sup + "/Details/" + id));
            // The edit response must show the course code. Changing the first examiner of T3-C2's
            // supplementary row T3-T3|T3-T1|T3-T2 gives T3-T2|T3-T1|T3-T2.
            Assert.Contains("T3-C2", Submit(site, sup + "/Edit/" + id, "MAIN_TEACHER", "T3-T2"));
            Assert.Equal("T3-T2|T3-T1|T3-T2", Examiners("T3-C2", 1));
            Assert.Equal(3100m, Site.Scalar("SELECT DEPARTMENT_ID FROM MASTER_SECTION_COURSE WHERE ID=@p0", id));
            Submit(site, sup + "/Delete/" + id);
            Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM MASTER_SECTION_COURSE WHERE ID=@p0", id));
        }

        [Fact]
        public void A_new_course_row_gets_only_its_own_examiners_and_a_user_heading_no_committee_sees_empty_screens()
        {
            var site = Fixture();
            // The form sends the literal text null as T3-C2's second and third examiners.
            // CONCAT_WS skips only SQL NULLs, so reading back T3-T2 alone shows that both columns
            // are stored as NULL and that nothing from T3-C1's row was copied in.
            Assign(site, "/AssignExaminer", "T3-T1,T3-T2,T3-T3", "T3-T2,null,null");
            Assert.Equal("T3-T2", Examiners("T3-C2"));
            Assign(site, "/Supplementary/AssignSupExaminer", "T3-T1,T3-T2,T3-T3", "T3-T3,null,null");
            Assert.Equal("T3-T3", Examiners("T3-C2", 1));
            // This login has the same role, faculty and department as the head, but no
            // ACA_EXAM_COMMITTEE row names it as head, so it must see none of the committee's
            // courses.
            Site.User("t3tnone", 2, 3100, 3100, 1);
            var none = Site.As("t3tnone");
            foreach (var url in new[] { "/AssignExaminer/Index", "/AssignExaminer/Create", "/Supplementary/AssignSupExaminer/Index", "/Supplementary/AssignSupExaminer/Create" })
                Assert.DoesNotContain("T3-C1", none.Get(url));
        }

        // Faculty, department, programme and session 3100; students T3-S1, T3-S2; courses T3-C1, T3-C2 (semester 1, 2025); teachers T3-T1..3; t3thead heads the committee.
        private static Site Fixture()
        {
            // Course rows are deleted before offer rows and section rows, so each run starts with
            // no T3 registrations or examiner rows; the master rows below are upserted with
            // REPLACE instead.
            Site.Sql("DELETE FROM ACA_SEMESTER_STD_COURSE WHERE COURSE_CODE LIKE 'T3-C%'");
            Site.Sql("DELETE FROM ACA_SEMESTER_OFFER_STD WHERE STUDENT_ID LIKE 'T3-S%'");
            Site.Sql("DELETE FROM MASTER_SECTION_COURSE WHERE COURSE_CODE LIKE 'T3-C%'");
            // a deleted registration leaves a gap in the ids
            Site.Sql("INSERT INTO ACA_SEMESTER_OFFER_STD (ID, STUDENT_ID) SELECT COALESCE(MAX(ID), 0) + 5, 'T3-S0' FROM ACA_SEMESTER_OFFER_STD");
            Site.Sql("DELETE FROM ACA_SEMESTER_OFFER_STD WHERE STUDENT_ID='T3-S0'");
            Site.Sql("REPLACE INTO MASTER_FACULTY (ID, FACULTY_NAME) VALUES (3100, 'T3 Faculty')");
            Site.Sql("REPLACE INTO MASTER_DEPARTMENT (ID, DEPARTMENT_NAME, FACULTY_ID) VALUES (3100, 'T3 Dept', 3100)");
            Site.Sql("REPLACE INTO MASTER_ACADEMIC_PROGRAM (ID, PROGRAM_NAME, FACULTY_ID, DEPARTMENT_ID) VALUES (3100, 'T3 Program', 3100, 3100)");
            Site.Sql("REPLACE INTO MASTER_APPLICANT_SESSION (ID, APPLICANT_SESSION) VALUES (3100, 3100)");
            Site.Sql("REPLACE INTO ACADEMIC_STUDENT_PERSONAL (ID, STUDENT_ID, FULL_NAME, FACULTY_ID, DEPARTMENT_ID, PROGRAM_ID, SESSION_ID) VALUES " +
                "(3100, 'T3-S1', 'T3 Student One', 3100, 3100, 3100, 3100), (3101, 'T3-S2', 'T3 Student Two', 3100, 3100, 3100, 3100)");
            Site.Sql("REPLACE INTO MASTER_COURSE (ID, COURSE_CODE, COURSE_NAME, COURSE_CREDIT, STATUS, FACULTY_ID, DEPARTMENT_ID, PROGRAM_ID, LEVEL_ID, SEMESTER_ID, YEAR) VALUES " +
                "(3100, 'T3-C1', 'T3 Course One', '3', 1, 3100, 3100, 3100, 1, 1, 2025), (3101, 'T3-C2', 'T3 Course Two', '2', 1, 3100, 3100, 3100, 1, 1, 2025)");
            Site.Sql("REPLACE INTO HR_PERSONALINFO (ID, EMPLOYEE_ID, EMPLOYEE_NAME) VALUES (3100, 'T3-T1', 'T3 Teacher One'), (3101, 'T3-T2', 'T3 Teacher Two'), (3102, 'T3-T3', 'T3 Teacher Three')");
            // Committee 3100 covers programme 3100 in semester 1 of 2025 with t3thead as head;
            // Site.User then creates that login with the department-head flag set to 1.
            Site.Sql("REPLACE INTO ACA_EXAM_COMMITTEE (ID, COMMITTEE_HEAD, PROGRAM_ID, SEMESTER_ID, YEAR, STATUS) VALUES (3100, 't3thead', 3100, 1, 2025, 1)");
            Site.User("t3thead", 2, 3100, 3100, 1);
            return Site.As("t3thead");
        }

        // The Create screen's JSON post (FormData) for both students, the second one marked register (1) or skip (0).
        private static string Register(Site site, string second)
        {
            // Multipart content matches the browser's FormData. The repeated STUDENT_ID[] and
            // is_check[] keys are added in pairs, so the first flag goes with T3-S1 and the second
            // with T3-S2. The token comes from a fresh GET of the Create page by the same client.
            var form = new MultipartFormDataContent();
            foreach (var (k, v) in new[] { ("FACULTY", "3100"), ("DEPARTMENT", "3100"), ("PROGRAM", "3100"), ("SEMESTER", "1"), ("YEARS", "2025"), ("SESSION", "3100"),
                ("STUDENT_ID[]", "T3-S1"), ("is_check[]", "1"), ("STUDENT_ID[]", "T3-S2"), ("is_check[]", second), ("__RequestVerificationToken", Site.Token(site.Get("/Stdreg/Create"))) })
                form.Add(new StringContent(v), k);
            return site.Send("/Stdreg/Create", form);
        }

        // Course rows that belong to the students' offer rows.
        private static object Linked()
        {
            // The join counts only course rows whose SEMESTER_STUDENT_ID equals the ID of a T3
            // student's offer row, so course rows attached to any other id are not counted.
            return Site.Scalar("SELECT COUNT(*) FROM ACA_SEMESTER_STD_COURSE C JOIN ACA_SEMESTER_OFFER_STD O ON O.ID = C.SEMESTER_STUDENT_ID WHERE O.STUDENT_ID LIKE 'T3-S%' AND C.COURSE_CODE LIKE 'T3-C%'");
        }

        // The Create screen's rows for T3-C1 and T3-C2 ("first,second,third" examiners; null leaves the course out).
        private static string Assign(Site site, string path, string c1, string c2)
        {
            // The shared filter fields and the token come first; each course included then adds
            // one row of five parallel array fields.
            var form = new List<KeyValuePair<string, string>> { new("FACULTY_ID", "3100"), new("DEPARTMENT_ID", "3100"), new("PROGRAM_ID", "3100"), new("SEMESTER_ID1", "1"), new("YEAR1", "2025"),
                new("__RequestVerificationToken", Site.Token(site.Get(path + "/Create"))) };
            foreach (var (code, t) in new[] { ("T3-C1", c1), ("T3-C2", c2) })
            {
                // A null string leaves that course out of the post entirely.
                if (t == null) continue;
                // The string needs at least three comma-separated parts, otherwise reading e[1] or
                // e[2] throws.
                var e = t.Split(',');
                // Every row posts ID 0, even for a course that already has a row.
                form.AddRange(new KeyValuePair<string, string>[] { new("ID[]", "0"), new("COURSE_CODE[]", code), new("MAIN_TEACHER[]", e[0]), new("SUB_TEACHER[]", e[1]), new("SUB_TEACHER_2[]", e[2]) });
            }
            return site.Send(path + "/Create", new FormUrlEncodedContent(form));
        }

        private static void Lists(string page, params string[] items)
        {
            // Checks only that each item appears somewhere in the page, not where it appears or in
            // which order.
            foreach (var item in items) Assert.Contains(item, page);
        }

        private static string Examiners(string code, int supple = 0)
        {
            // COALESCE lets a NULL IS_SUPPLE count as a main row (0). CONCAT_WS joins the three
            // examiner columns with '|' and drops NULLs, so a NULL column shortens the result
            // instead of leaving an empty slot.
            return (string)Site.Scalar("SELECT CONCAT_WS('|', MAIN_TEACHER, SUB_TEACHER, SUB_TEACHER_2) FROM MASTER_SECTION_COURSE WHERE COURSE_CODE=@p0 AND COALESCE(IS_SUPPLE, 0)=@p1", code, supple);
        }

        // Submits the form on the page at url as the browser does, with one field changed.
        private static string Submit(Site site, string url, string name = null, string value = null)
        {
            // The pattern finds only input tags whose name attribute comes before their value
            // attribute, so inputs without a value, selects and textareas are not sent. Values are
            // HTML-decoded because the page encodes them. When name is null no field matches, so
            // the form goes back unchanged, as the delete posts need.
            var fields = Regex.Matches(site.Get(url), "<input[^>]*name=\"([^\"]*)\"[^>]*value=\"([^\"]*)\"")
                .Select(m => new KeyValuePair<string, string>(m.Groups[1].Value, m.Groups[1].Value == name ? value : System.Net.WebUtility.HtmlDecode(m.Groups[2].Value)));
            return site.Send(url, new FormUrlEncodedContent(fields));
        }
    }
}
