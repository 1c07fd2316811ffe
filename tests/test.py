# Starts the service and calls both endpoints over HTTP, on rows loaded into its database.
import json, os, subprocess, urllib.error, urllib.request

subprocess.run([os.path.dirname(__file__) + "/../start.sh"], check=True)
JOB = "5f0c9a8e-1c7e-4c1e-9b1a-2d3e4f5a6b7c"
subprocess.run(["su", "postgres", "-c", "psql -q difftool"], check=True, text=True, input=f"""
TRUNCATE users, jobs, job_histories RESTART IDENTITY;
INSERT INTO users (name) VALUES ('Ann'), ('Bob');
INSERT INTO jobs VALUES ('{JOB}', E'a\\nb\\n<i>');
INSERT INTO job_histories (job_guid, user_id, saved, report)
VALUES ('{JOB}', 2, '2026-01-02', E'a\\nB'), ('{JOB}', 1, '2026-01-01', E'a\\nb');""")

def call(path, body=None):
    url = "http://127.0.0.1:%s/api/Report/" % os.environ.get("PORT", "8080")
    try:
        return json.load(urllib.request.urlopen(urllib.request.Request(url + path, body and json.dumps(body).encode(), {"Content-Type": "application/json"})))
    except urllib.error.HTTPError as error:
        return error.code

def diff(history1, history2):
    return call("ReportDiff", {"reportGuid": JOB, "jobHistory1": history1, "jobHistory2": history2})

def lines(text):
    return [(line["Type"], line["Text"]) for line in json.loads(text)["Lines"]]

checks = {
    "histories in saved order, with who saved each": [(h["Id"], h["User"]["Name"]) for h in call("DiffSelection?jobGuid=" + JOB)["JobHistories"]] == [(2, "Ann"), (1, "Bob")],
    "diff of two histories": lines(diff("2", "1")) == [(0, "a"), (1, "b"), (2, "B")],
    "a history against the current report": lines(diff("2", "null")) == [(0, "a"), (0, "b"), (2, "<i>")],
    "number or omitted history": lines(call("ReportDiff", {"reportGuid": JOB, "jobHistory1": 2})) == lines(diff("2", "null")),
    "HTML escaped": "\\u003ci\\u003e" in diff("2", "null"),
    "malformed guid: 400": call("DiffSelection?jobGuid=nope") == 400,
}
for name, ok in checks.items():
    print("ok" if ok else "FAIL", name)
failed = list(checks.values()).count(False)
print("%d passed, %d failed" % (len(checks) - failed, failed))
exit(failed > 0)
