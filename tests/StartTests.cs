/*
 * End-to-end tests of the site's login, logout, access filter and dashboard counters. The tests
 * work through the Site helpers: they seed users with Site.User and course rows with Courses, then
 * check the returned page HTML for expected text or counter values.
 */
namespace IUMS.Tests
{
    public class StartTests
    {
        [Fact]
        public void Login_with_the_right_password_opens_the_dashboard_and_logout_ends_the_session()
        {
            Site.User("t0admin", 1);
            var site = new Site();
            Assert.Contains("Dashboard", site.Login("t0admin", "pass123"));
            Assert.Contains("Log in", site.Get("/Account/Logout"));
            // Asking for the home page after logout and getting the login page shows the session
            // really ended, not just that the logout page looks like the login page.
            Assert.Contains("Log in", site.Get("/Home/Index"));
        }

        [Fact]
        public void A_wrong_password_shows_the_login_page_again_with_a_message()
        {
            Site.User("t0admin", 1);
            var page = new Site().Login("t0admin", "wrong");
            Assert.Contains("Wrong username or password", page);
            // Without "Log out", the page shows no signed-in session after the failed attempt.
            Assert.DoesNotContain("Log out", page);
        }

        [Fact]
        public void A_page_behind_the_filter_redirects_a_visitor_to_login()
        {
            // Auto-redirect is off so the 302 and its Location header can be checked directly,
            // rather than the login page it would lead to.
            var response = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }).GetAsync(Site.Base + "/Hrpersonalinfo/Index").Result;
            Assert.Equal(System.Net.HttpStatusCode.Redirect, response.StatusCode);
            Assert.EndsWith("/Account/Login", response.Headers.Location.ToString());
        }

        [Fact]
        public void Dashboard_counts_the_teachers_subjects_and_the_published_ones()
        {
            Courses();
            var page = Site.As("t0teacher").Get("/Home/Index");
            // The expected values follow from Courses: three courses, of which only T0-101 has
            // IS_FINAL=2, so 1 is published and 2 are pending. 1 of 3 shows as 33%.
            Assert.Contains("id=\"subjects\">3<", page);
            Assert.Contains("id=\"published\">1<", page);
            Assert.Contains("id=\"pending\">2<", page);
            Assert.Contains("id=\"successrate\">33%<", page);
        }

        [Fact]
        public void Dashboard_of_a_department_head_counts_the_departments_subjects_and_role_5_sees_none()
        {
            Courses();
            Site.User("t0head", 3, 0, 9001, 1);
            Site.User("t0role5", 5, 0, 9001);
            var page = Site.As("t0head").Get("/Home/Index");
            Assert.Contains("id=\"subjects\">3<", page);
            Assert.Contains("id=\"published\">1<", page);
            // Role 5 is given the same department 9001 but is expected to count 0 subjects.
            page = Site.As("t0role5").Get("/Home/Index");
            Assert.Contains("id=\"subjects\">0<", page);
        }

        // Three courses of department 9001 taught by t0teacher, one of them published (IS_FINAL=2).
        private static void Courses()
        {
            Site.User("t0teacher", 3);
            // Clearing earlier T0- rows first keeps the counts at exactly three when tests run
            // again.
            Site.Sql("DELETE FROM MASTER_SECTION_COURSE WHERE COURSE_CODE LIKE 'T0-%'");
            Site.Sql("DELETE FROM MASTER_COURSE WHERE COURSE_CODE LIKE 'T0-%'");
            Site.Sql("DELETE FROM ACA_SEMESTER_STD_COURSE WHERE COURSE_CODE LIKE 'T0-%'");
            foreach (var code in new[] { "T0-101", "T0-102", "T0-103" })
            {
                Site.Sql("INSERT INTO MASTER_COURSE (COURSE_CODE, COURSE_NAME, YEAR, SEMESTER_ID, STATUS, DEPARTMENT_ID) VALUES (@p0, @p0, 2025, 1, 1, 9001)", code);
                Site.Sql("INSERT INTO MASTER_SECTION_COURSE (COURSE_CODE, YEAR, SEMESTER_ID, MAIN_TEACHER) VALUES (@p0, 2025, 1, 't0teacher')", code);
            }
            // T0-102 at IS_FINAL=1 and T0-103 with no row both count as pending.
            Site.Sql("INSERT INTO ACA_SEMESTER_STD_COURSE (COURSE_CODE, YEAR, SEMESTER_ID, SEMESTER_STUDENT_ID, IS_FINAL) VALUES ('T0-101', 2025, 1, 0, 2), ('T0-102', 2025, 1, 0, 1)");
        }
    }
}
