CREATE TABLE users (id serial PRIMARY KEY, name text NOT NULL);
CREATE TABLE jobs (guid uuid PRIMARY KEY, report text);
CREATE TABLE job_histories (id serial PRIMARY KEY, job_guid uuid NOT NULL REFERENCES jobs,
  user_id int REFERENCES users, saved timestamp NOT NULL, report text);
