/*
 * Integration tests that drive the master-data screens over HTTP as a logged-in user and then read
 * the database directly through Site.Sql and Site.Scalar to check the effect. Head reseeds one
 * faculty, one department and two programmes with fixed ids, clears T2- course codes and logs in
 * t2head; Course builds the form fields the course screen posts. The course tests cover adding,
 * filtering, editing, code lookups, soft deletion, limiting changes to the head's department and
 * rejecting bad input. The menu test and the theory instead log in t2admin and run create, list,
 * edit and delete on screens that post a single name field.
 */
namespace IUMS.Tests
{
    public class MasterDataTests
    {
        // Faculty, department and two programmes of the t2 range; t2head works in them.
        private static Site Head()
        {
            // Courses from earlier runs are cleared first, so the create and code-availability
            // checks start with no T2- course.
            Site.Sql("DELETE FROM MASTER_COURSE WHERE COURSE_CODE LIKE 'T2-%'");
            // Each fixed-id row is deleted before it is inserted, so the tests can rerun against
            // the same database without key clashes.
            Site.Sql("DELETE FROM MASTER_FACULTY WHERE ID=2001");
            Site.Sql("INSERT INTO MASTER_FACULTY (ID, FACULTY_NAME, STATUS) VALUES (2001, 't2 Faculty', 1)");
            Site.Sql("DELETE FROM MASTER_DEPARTMENT WHERE ID=2001");
            Site.Sql("INSERT INTO MASTER_DEPARTMENT (ID, DEPARTMENT_NAME, FACULTY_ID, STATUS) VALUES (2001, 't2 Dept', 2001, 1)");
            Site.Sql("DELETE FROM MASTER_ACADEMIC_PROGRAM WHERE ID IN (2001, 2002)");
            Site.Sql("INSERT INTO MASTER_ACADEMIC_PROGRAM (ID, PROGRAM_NAME, FACULTY_ID, DEPARTMENT_ID) VALUES (2001, 't2 BSc', 2001, 2001), (2002, 't2 MSc', 2001, 2001)");
            Site.User("t2head", 2, 2001, 2001, 1);
            // The head's programme is set with a separate UPDATE after Site.User has made the
            // login.
            Site.Sql("UPDATE USERS SET PROGRAM_ID=2001 WHERE USERNAME='t2head'");
            return Site.As("t2head");
        }

        /// <summary>
        /// Every value is a string because it is sent as a form field. ID is "0" for a create, and
        /// edits overwrite it with the stored id. LEVEL_ID comes from the semester: semester "1"
        /// gives level "1" and any other gives "2", so Course(..., "3", "2026") posts level 2.
        /// INTERNAL_MARKS "30.5" is later read back as 30.50.
        /// </summary>
        private static Dictionary<string, string> Course(string code, string name, string semester, string year) => new()
        {
            ["ID"] = "0", ["COURSE_CODE"] = code, ["COURSE_NAME"] = name, ["COURSE_CREDIT"] = "3", ["HOUR"] = "3",
            ["FACULTY_ID"] = "2001", ["DEPARTMENT_ID"] = "2001", ["PROGRAM_ID"] = "2001", ["LEVEL_ID"] = semester == "1" ? "1" : "2",
            ["SEMESTER_ID"] = semester, ["YEAR"] = year, ["COURSE_TYPE"] = "5", ["EXAMINER_QTY"] = "2", ["PASS_MARKS"] = "40",
            ["FULL_MARKS"] = "100", ["THEORY_MARKS"] = "70", ["INTERNAL_MARKS"] = "30.5"
        };

        [Fact]
        public void Courses_are_added_once_announced_filtered_shown_edited_and_semesters_looked_up()
        {
            var site = Head();
            // The create answer is the list page with a success message, and the next plain Get
            // shows the message only once.
            var list = site.Post("/Mastercourse/Create", "/Mastercourse/Create", Course("T2-101", "t2 Mechanics", "1", "2025"));
            Assert.Contains("Course added successfully", list);
            site.Post("/Mastercourse/Create", "/Mastercourse/Create", Course("T2-301", "t2 Optics", "3", "2026"));
            list = site.Get("/Mastercourse/Index");
            Assert.DoesNotContain("Course added successfully", list);
            Assert.Contains("T2-101", list);
            Assert.Contains("T2-301", list);
            // Filtering on semester 3 and year 2026 keeps T2-301 and drops T2-101, which is
            // semester 1 of 2025.
            var filtered = site.Get("/Mastercourse/Index?SEMESTER_ID=3&YEAR=2026");
            Assert.Contains("T2-301", filtered);
            Assert.DoesNotContain("T2-101", filtered);

            var id = Site.Scalar("SELECT ID FROM MASTER_COURSE WHERE COURSE_CODE='T2-101'").ToString();
            Assert.Contains("t2 Mechanics", site.Get("/Mastercourse/Details/" + id));
            // The edit form preselects the stored examiner count of 2 under the Double Examiner
            // label.
            Assert.Contains("<option value=\"2\" selected=\"selected\">Double Examiner", site.Get("/Mastercourse/Edit/" + id));
            var edit = Course("T2-101", "t2 Classical Mechanics", "1", "2025");
            edit["ID"] = id;
            edit["EXAMINER_QTY"] = "1";
            site.Post("/Mastercourse/Edit/" + id, "/Mastercourse/Edit/" + id, edit);
            // CONCAT reads the stored values back as text: the new name, examiner count 1 and
            // internal marks 30.5 stored with two decimals as 30.50.
            Assert.Equal("t2 Classical Mechanics 1 30.50", Site.Scalar("SELECT CONCAT(COURSE_NAME, ' ', EXAMINER_QTY, ' ', INTERNAL_MARKS) FROM MASTER_COURSE WHERE ID=@p0", id));

            // Level 2 yields the 3rd and 4th semesters and leaves out the 1st.
            var semesters = site.Get("/Mastercourse/get_semester?LEVEL_ID=2");
            Assert.Contains("3rd Semester", semesters);
            Assert.Contains("4th Semester", semesters);
            Assert.DoesNotContain("1st Semester", semesters);
        }

        [Fact]
        public void A_taken_course_code_is_not_available_and_a_deleted_course_leaves_the_list_but_stays_stored()
        {
            var site = Head();
            // The course is inserted with SQL rather than the form, so its code is taken before
            // any availability check.
            Site.Sql("INSERT INTO MASTER_COURSE (COURSE_CODE, COURSE_NAME, FACULTY_ID, DEPARTMENT_ID, PROGRAM_ID, SEMESTER_ID, YEAR, STATUS) VALUES ('T2-401', 't2 Waves', 2001, 2001, 2001, 1, 2025, 1)");
            var id = Site.Scalar("SELECT ID FROM MASTER_COURSE WHERE COURSE_CODE='T2-401'").ToString();
            // The answer is plain true or false. A code already used in the programme is
            // unavailable to a new course (ID=0), a free code is available, and the course's own
            // code is available when its own ID is passed, so it can be edited without changing
            // its code.
            Assert.Equal("false", site.Get("/Mastercourse/iscourse_available?COURSE_CODE=T2-401&PROGRAM_ID=2001&ID=0"));
            Assert.Equal("true", site.Get("/Mastercourse/iscourse_available?COURSE_CODE=T2-402&PROGRAM_ID=2001&ID=0"));
            Assert.Equal("true", site.Get("/Mastercourse/iscourse_available?COURSE_CODE=T2-401&PROGRAM_ID=2001&ID=" + id));

            Assert.Contains("T2-401", site.Get("/Mastercourse/Index"));
            // Delete answers with the list page. The course leaves that list, yet its row stays
            // stored with STATUS 0.
            var list = site.Post("/Mastercourse/Delete/" + id, "/Mastercourse/Delete/" + id, new());
            Assert.DoesNotContain("T2-401", list);
            Assert.Equal(0m, Site.Scalar("SELECT STATUS FROM MASTER_COURSE WHERE ID=@p0", id));
        }

        // Posts with the session's antiforgery token and answers the status (Site.Post asserts success).
        private static System.Net.HttpStatusCode Raw(Site site, string url, Dictionary<string, string> fields)
        {
            // A fresh token is read from the Create page on every call. The status is returned
            // rather than asserted, so the tests can check refusals such as NotFound.
            fields["__RequestVerificationToken"] = Site.Token(site.Get("/Mastercourse/Create"));
            return site.Http.PostAsync(url, new FormUrlEncodedContent(fields)).Result.StatusCode;
        }

        [Fact]
        public void A_course_of_another_department_is_neither_edited_nor_deleted_and_an_invalid_form_saves_nothing()
        {
            var site = Head();
            // Department 2002 is not the head's department 2001.
            Site.Sql("INSERT INTO MASTER_COURSE (COURSE_CODE, COURSE_NAME, FACULTY_ID, DEPARTMENT_ID, PROGRAM_ID, SEMESTER_ID, YEAR, STATUS) VALUES ('T2-501', 't2 Acoustics', 2001, 2002, 2001, 1, 2025, 1)");
            var id = Site.Scalar("SELECT ID FROM MASTER_COURSE WHERE COURSE_CODE='T2-501'").ToString();
            var edit = Course("T2-501", "t2 Renamed", "1", "2025");
            edit["ID"] = id;
            // Both the edit and the delete of the other department's course answer 404, and the
            // row keeps its name, department and status 1.
            Assert.Equal(System.Net.HttpStatusCode.NotFound, Raw(site, "/Mastercourse/Edit/" + id, edit));
            Assert.Equal(System.Net.HttpStatusCode.NotFound, Raw(site, "/Mastercourse/Delete/" + id, new()));
            Assert.Equal("t2 Acoustics 2002 1", Site.Scalar("SELECT CONCAT(COURSE_NAME, ' ', DEPARTMENT_ID, ' ', STATUS) FROM MASTER_COURSE WHERE ID=@p0", id));

            var bad = Course("T2-601", "t2 Heat", "1", "2025");
            // "hundred" is not a number, so the Create page comes back and no T2-601 row is saved.
            bad["FULL_MARKS"] = "hundred";
            Assert.Contains("<h2>Create course</h2>", site.Post("/Mastercourse/Create", "/Mastercourse/Create", bad));
            Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM MASTER_COURSE WHERE COURSE_CODE='T2-601'"));
            // The invalid edit is posted to the other department's course id, and the Edit form
            // comes back rather than a 404.
            edit = Course("T2-101", "t2 Mechanics", "1", "2025");
            edit["ID"] = id;
            edit["FULL_MARKS"] = "hundred";
            Assert.Contains("<h2>Edit course</h2>", site.Post("/Mastercourse/Edit/" + id, "/Mastercourse/Edit/" + id, edit));
        }

        [Fact]
        public void A_menu_entry_made_with_Mastermenu_shows_in_the_menu_opens_its_screen_and_is_edited_and_deleted()
        {
            Site.User("t2admin", 1);
            // Menu titles beginning with "t2 " are removed, so the regex below finds only the
            // entry made here.
            Site.Sql("DELETE FROM MASTER_MENU WHERE MENU_TITLE LIKE 't2 %'");
            var site = Site.As("t2admin");
            var entry = new Dictionary<string, string> { ["MENU_TITLE"] = "t2 Levels", ["URL"] = "Masterlevel/Index", ["SORTING_ORDER"] = "2001", ["STATUS"] = "1" };
            var list = site.Post("/Mastermenu/Create", "/Mastermenu/Create", entry);
            // The capture is the href of the anchor whose text is t2 Levels. The stored URL
            // Masterlevel/Index is expected there with a leading slash.
            var link = System.Text.RegularExpressions.Regex.Match(list, "<a href=\"([^\"]+)\">t2 Levels</a>").Groups[1].Value;
            Assert.Equal("/Masterlevel/Index", link);
            Assert.Contains("<h2>Levels</h2>", site.Get(link));
            Assert.Contains("1st Year", site.Get(link));

            var id = Site.Scalar("SELECT ID FROM MASTER_MENU WHERE MENU_TITLE='t2 Levels'").ToString();
            Assert.Contains("Masterlevel/Index", site.Get("/Mastermenu/Details/" + id));
            entry["ID"] = id;
            entry["MENU_TITLE"] = "t2 Levels hidden";
            entry["STATUS"] = "0";
            list = site.Post("/Mastermenu/Edit/" + id, "/Mastermenu/Edit/" + id, entry);
            Assert.Contains("<td>t2 Levels hidden</td>", list);
            // Once STATUS is 0, the title is still in the list table but gone from the part of the
            // page before </nav>, which is the menu.
            Assert.DoesNotContain(">t2 Levels", list.Substring(0, list.IndexOf("</nav>")));
            site.Post("/Mastermenu/Delete/" + id, "/Mastermenu/Delete/" + id, new());
            // Unlike courses, a menu entry is removed from the table on delete, so the count is 0.
            Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM MASTER_MENU WHERE ID=@p0", id));
        }

        /// <summary>
        /// Each row names a screen's URL segment, its table and the one text field posted with ID.
        /// </summary>
        [Theory]
        [InlineData("Masterdept", "MASTER_DEPARTMENT", "DEPARTMENT_NAME")]
        [InlineData("Masterdist", "MASTER_DISTRICT", "DISTRICT_NAME")]
        [InlineData("Masterfaculty", "MASTER_FACULTY", "FACULTY_NAME")]
        [InlineData("Masterfiscal", "MASTER_FISCAL", "FYSCAL_YEAR")]
        [InlineData("Mastergradesheetdtls", "GRADE_SHEET_DETAIL", "REMARKS")]
        [InlineData("Masterlevel", "MASTER_LEVEL", "LEVEL_NAME")]
        [InlineData("Mastermodule", "MASTER_MODULE", "MODULE_NAME")]
        public void Each_master_screen_adds_lists_edits_and_deletes_its_rows(string screen, string table, string field)
        {
            Site.User("t2admin", 1);
            var site = Site.As("t2admin");
            // Site.Unique gives a name that is distinct for this run, so the SELECT by name finds
            // only this row.
            var name = Site.Unique("t2" + screen);
            Assert.Contains(name, site.Post($"/{screen}/Create", $"/{screen}/Create", new() { ["ID"] = "0", [field] = name }));
            var id = Site.Scalar($"SELECT ID FROM {table} WHERE {field}=@p0", name).ToString();
            site.Post($"/{screen}/Edit/{id}", $"/{screen}/Edit/{id}", new() { ["ID"] = id, [field] = name + "x" });
            Assert.Contains(name + "x", site.Get($"/{screen}/Details/{id}"));
            site.Post($"/{screen}/Delete/{id}", $"/{screen}/Delete/{id}", new());
            // These screens delete the row itself, so Scalar finds nothing and returns null.
            Assert.Null(Site.Scalar($"SELECT ID FROM {table} WHERE ID=@p0", id));
        }
    }
}
